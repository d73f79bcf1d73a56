/*
 * Runs the menu and in-game HUD. At start it shows the saved character's model on the player, and
 * every frame it redraws score, best score, lives and coins from PlayerPrefs values that the Wave
 * component on the player writes. PlayGame switches from menu to play by turning on the player's
 * gravity and its Wave component and collapsing the menu panel. Wave later clears playState and
 * reloads the scene, which runs Start again and resets the state here. Lifes trades an
 * interstitial ad for one extra life, and HighScores toggles the high-score panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using AppAdvisory.Ads;

public class UiManager : MonoBehaviour {
    public GameObject player,canvas,panelResize;
    public GameObject highScorePanelResize;
    /// <summary>
    /// Static, so it keeps its value across scene reloads; Start sets it back to 0 each time.
    /// </summary>
    public static float scoreCount= 0;
    public Text scoreText,lifesText,bestScoreText,internet,coinScoreText;
    /// <summary>
    /// Set true by PlayGame and false by Wave's game-over routine; Update refreshes the score label
    /// only while it is true.
    /// </summary>
    public static bool playState;
    private static UiManager instance = null;
    float counter,counter2;
    int lifes;

    /// <summary>
    /// Returns the cached instance, searching the scene on first access; while the scene has none
    /// it stays null and the search repeats.
    /// </summary>
    private static UiManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UiManager>();
            }
 
            return instance;
        }
    }

    bool highScoreClosed;
    void Start () {
        StartCoroutine(LateResize());
        playState = false;
        highScoreClosed = true;
        counter2 = 0;
        scoreCount = 0;
        // A missing key reads as 0, which, like any id outside 1 to 13, leaves the player's models
        // as the scene has them. For id 5, child 5 is shown and child 0 hidden, so child indices
        // must match character ids.
        int charid=PlayerPrefs.GetInt("SGLIB_CURRENT_CHARACTER");
        if (charid == 1) 
        {
            player.transform.GetChild(1).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        } 
        else if (charid == 2) 
        {
            player.transform.GetChild(2).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        }
         else if (charid == 3) 
         {
            player.transform.GetChild(3).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
         } 
         else if (charid == 4) 
         {
            player.transform.GetChild(4).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
         } 
         else if (charid == 5) 
         {
            player.transform.GetChild(5).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
         } 
         else if (charid == 6) 
            {
            player.transform.GetChild(6).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
         } 
         else if (charid == 7) {
            player.transform.GetChild(7).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        }
        else if(charid==8)
        {
            player.transform.GetChild(8).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        }
        else if(charid==9)
        {
            player.transform.GetChild(9).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        }
        else if(charid==10)
        {
            player.transform.GetChild(10).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        }
        else if(charid==11)
        {
            player.transform.GetChild(11).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        }else if(charid==12)
          {
            player.transform.GetChild(12).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        }
        else if(charid==13)
        {
            player.transform.GetChild(13).gameObject.SetActive(true);
            player.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Reads PlayerPrefs every frame rather than caching, so values written by Wave during
        // play, or by Lifes, show on the next frame.
        int scorePoints= PlayerPrefs.GetInt("Score");
        int lifes=PlayerPrefs.GetInt("Lifes");
        lifesText.text = "Lifes +" + lifes.ToString();
        int bestScore = PlayerPrefs.GetInt("BestScore");
        // The best score is raised as soon as the live score passes it, not at game over: with
        // Score 12 and BestScore 10, BestScore becomes 12 mid-run.
        if (scorePoints> bestScore) 
        {
            bestScore = scorePoints;
            PlayerPrefs.SetInt("BestScore", bestScore);
        }
        bestScoreText.text = "Best: " + bestScore.ToString();
        if (playState) 
        {
            scoreText.text = scorePoints.ToString();
        }
        int coin=PlayerPrefs.GetInt("Coin");
        coinScoreText.text="Coins: "+ coin.ToString()+" ";
    }

    /// <summary>
    /// Half a second after Start, opens the menu panel to a y scale of 0.2; PlayGame collapses it
    /// to 0.
    /// </summary>
    IEnumerator LateResize()
    {
        yield return new WaitForSeconds(0.5f);
        iTween.ScaleTo(panelResize,iTween.Hash("y",0.2));
    }
    public void PlayGame()
    {
        playState = true;
        // Wave's forces and input handling run only once it is enabled here; it disables itself
        // again on game over.
        player.GetComponent<Rigidbody>().useGravity = true;
        player.GetComponent<Wave>().enabled = true;
        iTween.ScaleTo( panelResize , iTween.Hash("y",0));
    }
    public void Characters()
    {
        SceneManager.LoadScene("CharacterSelection");
    }

    public void Lifes()
    {
        // Each call adds at most one life, from 0 up to 3, and only when an interstitial is ready;
        // the new count is saved before the ad is shown. At 3 or any other count nothing happens.
        int life=PlayerPrefs.GetInt("Lifes");
        string noInternetMessage="No Internet Connection!!";
         if(life == 0)
        {
            if (Singleton<AdsManager>.instance.IsReadyInterstitial())
            {
            life=1;
            PlayerPrefs.SetInt("Lifes",life);
            Singleton<AdsManager>.instance.ShowInterstitial();
            }
            else
             {
                // With no ad ready, the message shows for 0.3 seconds until ClearInternetText
                // wipes it.
                internet.text=noInternetMessage;
                StartCoroutine(ClearInternetText());
            }         
        }
        else if(life == 1)
        {
            if (Singleton<AdsManager>.instance.IsReadyInterstitial())
            {
            life=2;
            PlayerPrefs.SetInt("Lifes",life);
            Singleton<AdsManager>.instance.ShowInterstitial();
            }
            else
            {
                internet.text=noInternetMessage;
                StartCoroutine(ClearInternetText());
            }
        }
        else if(life == 2)
        {
            if (Singleton<AdsManager>.instance.IsReadyInterstitial())
            {
            life=3;
            PlayerPrefs.SetInt("Lifes",life);
            Singleton<AdsManager>.instance.ShowInterstitial();
            }
            else
            {
                internet.text=noInternetMessage;
                StartCoroutine(ClearInternetText());
            }
        }
    }

    IEnumerator ClearInternetText()
    {
        yield return new WaitForSeconds(0.3f);
        internet.text=string.Empty;
    }

    public void HighScores()
    {
        // highScoreClosed starts true in Start, so the first call opens the panel to a y scale of
        // 20 and the next closes it to 0.
        if (highScoreClosed) {
            iTween.ScaleTo (highScorePanelResize , iTween.Hash("y",20));
            highScoreClosed = false;
        } else {
            iTween.ScaleTo (highScorePanelResize , iTween.Hash("y",0));
            highScoreClosed = true;
        }
    }
}
