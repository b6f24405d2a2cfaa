/*
 * Owns the on-screen text, the panels and the game-over flow. Score changes arrive through
 * setScore and setBestScore, and the perfect bonus runs as a named coroutine started from
 * PerfectMonitor. GameOver either offers a rewarded second chance with a five-second countdown or
 * only shows the end panel. The continue and revive buttons route back through GameManager, and
 * isSecondChance decides whether the next game over offers the video again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIManager : MonoBehaviour
{
    public Text scoreText;
    public Text bestScoreText;
    public RectTransform startCanvas;
    public GameObject endGamePanel;
    public GameObject ingamePanel;
    public GameObject videoButton;
    public Image timerImage;
    /// <summary>
    /// True when the next game over may offer the rewarded video. Revive clears it, so a run is
    /// revived at most once. A new start or a continue sets it again.
    /// </summary>
    public bool isSecondChance;
       
    string[] cleanSlideStringArray = { "Smooth!!", "Perfect!!", "Amazing!!", "Good!", "Yess!!" };

    public static UIManager instance;
    public Text perfectCommentText;
    public Text perfectScoreText;
    private void Awake()
    {
        instance = this;

        // Sizes the start canvas to the camera's visible world area. Orthographic size 10 at
        // aspect 16:9 gives 20 by about 35.6 units.
        float height = Camera.main.orthographicSize * 2.0f;
        float width = height * Camera.main.aspect;
        startCanvas.sizeDelta = new Vector2(width, height);
    }
    private void Start()
    {
        // Assigning the camera position to the Vector2 drops its z.
        startCanvas.anchoredPosition = Camera.main.transform.position;
        bestScoreText.text = "" + Items.bestScore;
    }

    public void changeStateToInMenuElements() { 
    
    }

    public void changeStateToInGameElements() {
        ingamePanel.SetActive(true);
    }

    public void setScore(int score)
    {
        scoreText.text = "" + score;
    }
    public void GameOver()
    {
        endGamePanel.SetActive(true);
        // The video offer appears only when a rewarded ad is available and this run has not used
        // its revive.
        if (adController.current.isIncentivizedAvailable() && isSecondChance)
        {
            videoButton.SetActive(true);
            StartCoroutine("CountDown");
        }
        else
        {
            videoButton.SetActive(false);
        }
       
    }
    public void setBestScore(int bestScore)
    {
        bestScoreText.text = "" + bestScore;
    }
    public void CancelCountDown()
    {
        // Stopping by name works because GameOver starts CountDown with the same string.
        StopCoroutine("CountDown");
    }

    public void TapContinueClicked()
    {
        // A continue restarts from the reset position and restores the second chance for the new
        // run.
        isSecondChance = true;
        endGamePanel.SetActive(false);
        GameManager.instance.ResetPositions();
        adController.current.showAd();
    }
    public void Revive()
    {
        isSecondChance = false;
        endGamePanel.SetActive(false);
        ingamePanel.SetActive(true);
        GameManager.instance.ReviveGame();
    }

    IEnumerator CountDown()
    {
        // fillAmount drains from 1 to 0 over five seconds. With 2.5 s left it reads 0.5.
        float timer = 5;
        timerImage.fillAmount = 1;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            timer -= Time.deltaTime;
            timerImage.fillAmount = timer / 5;
            if(timer <= 0)
            {
                videoButton.SetActive(false);
                break;
            }
        }
        // Reached only when the timer runs out. If CancelCountDown stops the coroutine first, this
        // ad is not shown.
        adController.current.showAd();
    }
    /// <summary>
    /// Started by name from PerfectMonitor. The bonus text stays visible for 1.4 seconds.
    /// </summary>
    IEnumerator showPerfectCommentAndScore(int perfectScore)
    {
        perfectCommentText.gameObject.SetActive(true);
        perfectScoreText.gameObject.SetActive(true);
        // Random.Range with ints excludes the upper bound, so any of the five phrases can be
        // picked.
        perfectCommentText.text = cleanSlideStringArray[Random.Range(0, cleanSlideStringArray.Length)];

        perfectScoreText.text = "+" + perfectScore;
        yield return new WaitForSeconds(1.4f);
        perfectCommentText.gameObject.SetActive(false);
        perfectScoreText.gameObject.SetActive(false);
    }
    
}
