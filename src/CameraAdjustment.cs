/*
 * Stretches the listed transforms every frame to fill the orthographic camera's visible area.
 */
using UnityEngine;

public class CameraAdjustment : MonoBehaviour
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private Transform[] trans;

    void Start()
    {
        if(!cam)
        {
            cam = GetComponent<Camera>();
        }
    }
    void Update()
    {
        float height = cam.orthographicSize*2;
        // Example: orthographic size 5 on a 1080x1920 screen gives height 10 and width 5.625.
        Vector3 viewSize = new Vector3(height * Screen.width / Screen.height, height,0);
        for (int i = 0; i < trans.Length; i++)
        {
            trans[i].localScale = new Vector3(viewSize.x, viewSize.y, 1);
        }
    }
}
