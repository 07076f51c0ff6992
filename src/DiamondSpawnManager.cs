/*
 * Spawns pooled diamond pickups while a round is running. The first appears about 11 s after the
 * game starts, then one every 10 s, and each is hidden again after 5 s. Diamonds are prebuilt
 * inactive in Start and reused through GetPooledObject, which grows the pool when all of them are
 * active. A player death stops spawning, and the next game start resets the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiamondSpawnManager : MonoBehaviour
{
    private bool gameStarted = false;
    public GameObject pooledObject;
    public int pooledAmmount;
    private List<GameObject> pooledObjects;
    private Vector3 diamondPos;
    private float[] yPositions;
    private int index;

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
        Timer = 11;
    }
    
    void OnPlayerDied()
    {
        gameStarted = false;
    }
    
    void Start()
    {
        // Candidate heights are picked uniformly; 3 appears twice, so it is chosen twice as often.
        yPositions = new float[] { 3, 3, 2.5f,1.5f,-1.5f, -2.5f, -3.5f, -4};
        pooledObjects = new List<GameObject>();
        // Reused for each spawn: z stays at -4 and only x and y are rewritten.
        diamondPos = new Vector3(2, 2, -4);
        for (int i = 0; i < pooledAmmount; i++)
        {
            var diamond = GameObject.Instantiate(pooledObject);
            diamond.transform.parent = gameObject.transform;
            diamond.SetActive(false);
            pooledObjects.Add(diamond);
            

        }
    }
    
    void Update()
    {
        if (gameStarted == true)
        {
            Timer -= Time.deltaTime;
            
            if (Timer <= 0)
            {
                index = UnityEngine.Random.Range(0, yPositions.Length);
                // The integer overload excludes the upper bound, so x is -2, -1, 0 or 1.
                diamondPos.x = UnityEngine.Random.Range(-2, 2);
                diamondPos.y = yPositions[index];
                var spawnedDiamond = GetPooledObject();
                spawnedDiamond.transform.position = diamondPos;
                spawnedDiamond.SetActive(true);
                
                StartCoroutine(RemoveDiamond(spawnedDiamond));
                Timer = 10;
            }
        }
    }


    private IEnumerator RemoveDiamond(GameObject go)
    {
        yield return new WaitForSeconds(5f);
        // Deactivating the diamond returns it to the pool for GetPooledObject to reuse.
        go.SetActive(false);
    }

    public GameObject GetPooledObject()
    {
        for(int i = 0; i < pooledObjects.Count; i++)
        {
            if(!pooledObjects[i].activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }
        
        // When no inactive diamond is left, a new one is added to the pool, already active, and
        // returned.
        var gO = Instantiate(pooledObject);
        gO.SetActive(true);
        pooledObjects.Add(gO);
        gO.transform.parent = gameObject.transform;
        return gO;
    }
}
