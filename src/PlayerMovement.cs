/*
 * Rotates the player around its own center with a one-finger drag while a game is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{
    private bool gameStarted = false;
    private float rotSpeed;
    private float screenHeight;
    private float screenWidth;
    private float screenAspect;
    
    void Awake()
    {
        screenHeight = Screen.height;
        screenWidth = Screen.width;
        // Taller screens get slower rotation: 1080x2340 gives 2.17 and speed 25, 1080x1920 gives
        // 1.78 and speed 35, and 4:3 gives 1.33 and speed 37.
        screenAspect = screenHeight / screenWidth;
        if(screenAspect >= 2)
        {
            rotSpeed = 25;
        }
        if(screenAspect >= 1.7 && screenAspect < 2)
        {
            rotSpeed = 35;
        }
        if(screenAspect < 1.7)
        {
            rotSpeed = 37;
        }
    }
    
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
    }
    void OnPlayerDied()
    {
        gameStarted = false;
    }
    
    void Update()
    {
        if (gameStarted == true && Input.touchCount == 1)
        {
            var touchDeltaPosition = Input.GetTouch(0).deltaPosition;

            // Pixel movement times rotSpeed times Deg2Rad is used as degrees, so a 10 px drag at
            // speed 35 turns about 6.1 degrees.
            float rotSpeedX = touchDeltaPosition.x * rotSpeed * Mathf.Deg2Rad;
            float rotSpeedY = touchDeltaPosition.y * rotSpeed * Mathf.Deg2Rad;
            // A horizontal drag turns about world up with its sign reversed, and a vertical drag
            // turns about world right.
            transform.RotateAround(this.transform.position, Vector3.up, -rotSpeedX);
            transform.RotateAround(this.transform.position, Vector3.right, rotSpeedY);
        }
    }
}
