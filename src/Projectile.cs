/*
 * Moves a projectile toward a fixed point at a speed set by the current score, and hides it on any
 * trigger contact or player death.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    private float speed;
    private Vector3 destination;
    private GameManager gm;

    void Awake()
    {
        // The GameManager must sit on the main camera.
        gm = Camera.main.GetComponent<GameManager>();
    }
    
    void Start()
    {
        destination = new Vector3(0, 0, -3.5f);
    }

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, destination, Time.deltaTime * speed);
    }

    void OnEnable()
    {
        Player.OnPlayerDied += OnPlayerDied;

        // Speed is chosen each time the object is enabled, so a reused projectile takes the tier
        // for the current score; for example, score 60 gives 1.85.
        if (gm.score >= 0 && gm.score < 25)
        {
            speed = 1.5f;
        }
        else if (gm.score >= 25 && gm.score < 50)
        {
            speed = 1.65f;
        }
        else if (gm.score >= 50 && gm.score < 75)
        {
            speed = 1.85f;
        }
        else if (gm.score >= 75 && gm.score < 100)
        {
            speed = 2f;
        }
        else if(gm.score >= 100)
        {
            speed = 2.2f;
        }
    }
        
    void OnDisable()
    {
        Player.OnPlayerDied -= OnPlayerDied;
    }

    void OnPlayerDied()
    {
        gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        gameObject.SetActive(false);
    }
}
