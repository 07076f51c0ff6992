/*
 * Scatters the Rigidbody pieces under this object and can put them back. Awake records each
 * piece's world pose. Explode frees the pieces and throws them with random impulses and rotations.
 * setStartPosition restores the recorded poses and makes the pieces kinematic again, so they stay
 * still until the next Explode.
 */
using UnityEngine;

public class ExplosionScript : MonoBehaviour
{
    private int forceX;
    private float forceY;
    private float forceZ;
    private float[] forceYValues;
    private int randomIndex;

    private Rigidbody[] rigidBody;

    private Vector3[] startPositions;
    private Quaternion[] startRotations;

    void Awake()
    {
        // The vertical impulse is either -10 or 10, never a value in between.
        forceYValues = new float[]{-10, 10};
        rigidBody = GetComponentsInChildren<Rigidbody>();
        startPositions = new Vector3[rigidBody.Length];
        startRotations = new Quaternion[rigidBody.Length];
        
        for (int i = 0; i < rigidBody.Length; i++)
        {
            // World positions and rotations are taken once in Awake so setStartPosition can
            // reassemble the pieces.
            startPositions[i] = rigidBody[i].gameObject.transform.position;
            startRotations[i] = rigidBody[i].gameObject.transform.rotation;
        }
    }

    public void setStartPosition()
    {
        for (int i = 0; i < rigidBody.Length; i++)
        {
            rigidBody[i].gameObject.transform.position = startPositions[i];
            rigidBody[i].gameObject.transform.rotation = startRotations[i];
            rigidBody[i].isKinematic = true;
        }
        
    }
    
    public void Explode()
    {
        
        foreach(Rigidbody rb in rigidBody)
        {
            rb.isKinematic = false;
            
            // The integer range gives an x force from -40 to 39; the z force is a small float from
            // -0.4 to 0.4.
            forceX = Random.Range(-40, 40);
            randomIndex = Random.Range(0, forceYValues.Length);
            forceY = forceYValues[randomIndex];
            forceZ = Random.Range(-0.4f, 0.4f);
            rb.AddForce(new Vector3(forceX, forceY, forceZ), ForceMode.Impulse);
            RandomRotation(rb.gameObject);
        }
    }
    
    private void RandomRotation(GameObject go)
    {
        Vector3 temp = go.transform.eulerAngles;
        // Integer ranges give whole angles from 0 to 179 on each axis.
        temp.x = Random.Range(0, 180);
        temp.y = Random.Range(0, 180);
        temp.z = Random.Range(0, 180);
        go.transform.eulerAngles = temp;
    }
}
