/*
 * Central game state and UI control. It switches between the start, playing and game-over pages,
 * counts the score, and keeps the high score and mute setting in PlayerPrefs. It also broadcasts
 * round flow through the static OnGameStarted and OnGameOverConfirmed delegates. Player events
 * drive scoring and death here, and StartGame and ConfirmGameOver are the calls that move the game
 * between rounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public delegate void GameDelegate();

    /// <summary>
    /// Static delegate fields that other scripts join in OnEnable and leave in OnDisable.
    /// </summary>
    public static GameDelegate OnGameStarted;
    public static GameDelegate OnGameOverConfirmed;
    public static GameManager Instance;

    public GameObject startPage;
    public GameObject gameOverPage;
    public GameObject muteLine;

    public Text scoreText;
    
    public GameObject scoreTextObject;
    
    public int score = 0;
    private bool gameOver;
    public bool GameOver { get { return gameOver; } }
    
    public GameObject help;
    
    public AudioSource gameMusic;
    public AudioSource diamond;
    public AudioSource button;
    public AudioSource points;
    public AudioSource cubePop;

    private enum PageState
    {
        None,
        Start,
        GameOver
    }

    void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Without a saved Mute key, the inspector volumes and the mute line are left as they are.
        if (PlayerPrefs.HasKey("Mute"))
        {
            var mute = PlayerPrefs.GetInt("Mute");

            if (mute == 1)
            {
                muteLine.SetActive(true);
                gameMusic.volume = 0;
                diamond.volume = 0;
                button.volume = 0;
                points.volume = 0;
                cubePop.volume = 0;
            }
            else if (mute == 0)
            {
                muteLine.SetActive(false);
                gameMusic.volume = 0.75f;
                diamond.volume = 0.4f;
                button.volume = 1;
                points.volume = 1;
                cubePop.volume = 1;
            }
        }
        
    }
    
    void OnEnable()
    {
        Player.OnPlayerDied += OnPlayerDied;
        Player.OnPlayerScored += OnPlayerScored;
    }
    void OnDisable()
    {
        Player.OnPlayerDied -= OnPlayerDied;
        Player.OnPlayerScored -= OnPlayerScored;
    }
    void OnPlayerDied()
    {
        gameOver = true;
        // GetInt returns 0 for a missing key, so any positive first score becomes the high score.
        int highScore = PlayerPrefs.GetInt("HighScore");

        if (score > highScore)
        {
             PlayerPrefs.SetInt("HighScore",score);
        }
        SetPageState(PageState.GameOver);
    }
    
    void OnPlayerScored()
    {
        score++;
        scoreText.text = score.ToString();
        points.Play();
    }
    void SetPageState(PageState state)
    {
        switch (state)
        {
            case PageState.None:
                startPage.SetActive(false);
                gameOverPage.SetActive(false);
                break;
            case PageState.Start:
                startPage.SetActive(true);
                gameOverPage.SetActive(false);
                break;
            case PageState.GameOver:
                startPage.SetActive(false);
                gameOverPage.SetActive(true);
                break;
        }
    }
   
    public void ConfirmGameOver()
    {
        // Listeners such as the ads and the player reset run before the score label is cleared and
        // the start page returns.
        OnGameOverConfirmed();
        scoreText.text = "0";
        SetPageState(PageState.Start);
        scoreTextObject.SetActive(false);
    }

    public void StartGame()
    {
        SetPageState(PageState.None);
        // Listeners such as the spawners start before score and gameOver are reset below.
        OnGameStarted();
        score = 0;
        gameOver = false;
        help.SetActive(false);
        scoreTextObject.SetActive(true);
    }

    public void Help()
    {
        button.Play();
        help.SetActive(!help.activeInHierarchy);
    }
    
    public void Mute()
    {
        button.Play();
        muteLine.SetActive(!muteLine.activeInHierarchy);
        
        // The saved value follows the mute line's new state: 1 when shown, 0 when hidden.
        PlayerPrefs.SetInt("Mute", muteLine.activeInHierarchy ? 1 : 0);
        
        
        // Volumes toggle from gameMusic's current level rather than from the saved flag; unmuting
        // restores 0.75 for music, 0.4 for diamond and 1 for the rest.
        if (gameMusic.volume != 0)
        {
            gameMusic.volume = 0;
            diamond.volume = 0;
            button.volume = 0;
            points.volume = 0;
            cubePop.volume = 0;
        }
        else
        {
            gameMusic.volume = 0.75f;
            diamond.volume = 0.4f;
            button.volume = 1;
            points.volume = 1;
            cubePop.volume = 1;
        }
    }

    public void RateGame()
    {
        button.Play();
        // Opens the store page whose id is built from the player settings' company and product
        // names.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com." + Application.companyName + "." + Application.productName);
    }
}
