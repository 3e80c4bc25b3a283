using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the score of a classic round in scoreText for showTime seconds.
/// </summary>
public class CRTimeModeScore : MonoBehaviour
{
    public Text scoreText;
    public float showTime = 1.5f;
    [HideInInspector]
    public int score;

    void Start()
    {
        if (scoreText != null)
        {
            scoreText.text = score.ToString();
        }
        Destroy(gameObject, showTime);
    }
}
