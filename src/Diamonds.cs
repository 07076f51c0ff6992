/*
 * Hides this diamond when a touch begins and the raycast's first hit is tagged Diamond, and also
 * on any player death.
 */
using UnityEngine;

public class Diamonds : MonoBehaviour
{
    private void Update()
    {
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), out hit))
            {
                // Objects named Background are excluded even if they are tagged Diamond.
                if (hit.transform.name != "Background" && hit.transform.gameObject.tag == "Diamond" )
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
    
    void OnEnable()
    {
        Player.OnPlayerDied += OnPlayerDied;
    }
    
    void OnDisable()
    {
        Player.OnPlayerDied -= OnPlayerDied;
    }
    
    void OnPlayerDied()
    {
        gameObject.SetActive(false);
    }
}
