/*
 * Controls the player cube. It spins idly before a game, glides from its spawn point toward the
 * start point, and on each trigger hit decides between scoring and dying. Death raises
 * OnPlayerDied, snaps the cube back and hands off to ExplosionScript, and OnGameOverConfirmed
 * reverses that setup for the next round.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public delegate void PlayerDelegate();

    public static event PlayerDelegate OnPlayerDied;
    public static event PlayerDelegate OnPlayerScored;

    private Vector3 spawnPos;
    private Vector3 startPos;

    public Transform spawnPosition;
    public Transform startPosition;

    private float speed = 3f;
    private bool gameStarted = false;
    private bool canMove = true;

    private string cName;

    public Quaternion startRot;

    public GameObject explosionObject;

    private ExplosionScript es;
    
    public AudioSource cubePop;
    
    void Start()
    {
        es = explosionObject.GetComponent<ExplosionScript>();
        
        spawnPos = spawnPosition.position;
        startPos = startPosition.position;
        transform.position = spawnPos;
        startRot = transform.rotation;
    }

    void Update()
    {
        if (gameStarted == false)
        {
            transform.Rotate(0, Time.deltaTime * 100, 0);
        }

        if (canMove == true)
        {
            MoveToStart();
        }
        
    }

    void MoveToStart()
    {
        // Each frame the Lerp covers Time.deltaTime * 3 of the remaining gap, about 5% at 60 fps,
        // so the cube eases in.
        transform.position = Vector3.Lerp(transform.position, startPos, Time.deltaTime * speed);
    }
    
    void OnEnable()
    {
        GameManager.OnGameStarted += OnGameStarted;
        GameManager.OnGameOverConfirmed += OnGameOverConfirmed;
    }
    void OnDisable()
    {
        GameManager.OnGameStarted -= OnGameStarted;
        GameManager.OnGameOverConfirmed -= OnGameOverConfirmed;
    }

    void OnGameStarted()
    {
        gameStarted = true;
    }
    
    void OnGameOverConfirmed()
    {
        gameStarted = false;
        transform.rotation = startRot;
        canMove = true;
        es.setStartPosition();
        explosionObject.SetActive(false);
    }
    
    private void OnTriggerEnter(Collider col)
    {
        var name = col.GetComponent<Renderer>().sharedMaterial.name;
        // Unity names runtime material copies with " (Instance)", so both forms of the stored tag
        // count as a match.
        var secondName = cName + " (Instance)";
        // A hit whose material name matches the last collider tag, or any Diamond, counts as a
        // score.
        if (name != cName && name != secondName && col.tag != "Diamond")
        {
            cubePop.Play();
            OnPlayerDied();
            transform.position = spawnPos;
            canMove = false;
            explosionObject.SetActive(true);
            es.Explode();
        }
        else
        {
            OnPlayerScored();
        }
    }

    public void ColliderMessage(Collider col)
    {
        cName = col.tag;
    }
}
