using System.Collections.Generic;
using UnityEngine;

public class ProjectileSpawnManager : MonoBehaviour
{
    private bool gameStarted = false;
    /// <summary>
    /// One prefab per face colour. ChildMaterial fixes a projectile's material at its Start, so each colour
    /// keeps a pool of its own.
    /// </summary>
    public GameObject[] pooledObjects;
    private List<GameObject>[] pools;
    private Vector3[] positions;

    private float Timer = 0;

    void OnEnable()
    {
        GameManager.OnGameStarted += OnGameStarted;
        Player.OnPlayerDied += OnPlayerDied;
    }

    void OnDisable()
    {
        GameManager.OnGameStarted -= OnGameStarted;
        Player.OnPlayerDied -= OnPlayerDied;
    }

    void OnGameStarted()
    {
        gameStarted = true;
        // The first projectile comes 1 second after start. After that, one comes every 2.5 seconds.
        Timer = 1;
    }

    void OnPlayerDied()
    {
        // Spawning stops; Projectile hides the ones in flight.
        gameStarted = false;
    }

    void Start()
    {
        // Left of, right of, above and below the cube, off screen; every projectile heads for (0, 0, -3.5).
        positions = new Vector3[] { new Vector3(-4, 0, -3.5f), new Vector3(4, 0, -3.5f), new Vector3(0, 6, -3.5f), new Vector3(0, -6, -3.5f) };
        pools = new List<GameObject>[pooledObjects.Length];
        for (int i = 0; i < pools.Length; i++)
        {
            pools[i] = new List<GameObject>();
        }
    }

    void Update()
    {
        if (gameStarted == true)
        {
            Timer -= Time.deltaTime;

            if (Timer <= 0)
            {
                var spawnedProjectile = GetPooledObject(Random.Range(0, pooledObjects.Length));
                spawnedProjectile.transform.position = positions[Random.Range(0, positions.Length)];
                // Enabling it sets its speed from the current score.
                spawnedProjectile.SetActive(true);
                Timer = 2.5f;
            }
        }
    }

    public GameObject GetPooledObject(int colour)
    {
        foreach (var projectile in pools[colour])
        {
            if (!projectile.activeInHierarchy)
            {
                return projectile;
            }
        }

        // The pool grows by one inactive, parented instance when every one of this colour is in flight.
        var gO = Instantiate(pooledObjects[colour]);
        gO.transform.parent = gameObject.transform;
        pools[colour].Add(gO);
        return gO;
    }
}
