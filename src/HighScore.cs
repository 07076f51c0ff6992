/*
 * Shows the saved best score each time this label is enabled, so it reflects the latest game.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HighScore : MonoBehaviour
{
    private Text highScore;

    private void OnEnable()
    {
        highScore = GetComponent<Text>();
        highScore.text = "BEST: " + PlayerPrefs.GetInt("HighScore").ToString();
    }
}
