/*
 * Pushes the player forward, lets it climb while a touch or the space key is held, and reacts to
 * the trigger volumes it passes through by their object names. It shares state with UiManager only
 * through the PlayerPrefs keys "Score", "Lifes" and "Coin" and the static playState flag.
 * UiManager enables this component when play starts and reads those keys each frame. Blocks spend
 * lives or end the run with a scene reload, rings add score with a floating "+2", spheres add
 * coins, and quads ask the tile generator for another tile.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using AppAdvisory.Ads;

public class Wave : MonoBehaviour {
    public GameObject retryPanelResize;
    public Camera camera;
    public Transform FloatingParent;
    [SerializeField] GameObject FloatingText;
    int score;
    int coins;
    public GameObject ps,psDeath;
    public GameObject player;
    /// <summary>
    /// Both forces are applied in FixedUpdate, once a physics step, so the push the player gets
    /// does not depend on frame rate.
    /// </summary>
    float forceForward = 10f;
    float forceUp = 29f;

    public void Start()
    {
        // score is 0 on a fresh instance, so this clears the previous run's score after each
        // reload; the coin total is read back so pickups add to it.
        PlayerPrefs.SetInt("Score",score);
        coins=PlayerPrefs.GetInt("Coin",coins);
    }
	void FixedUpdate () {
        // The forward push comes every physics step regardless of input; the upward push only
        // while input is held, otherwise gravity pulls the player down.
        GetComponent<Rigidbody>().AddForce(Vector3.right * forceForward);
        if (Input.touchCount > 0 || Input.GetKey(KeyCode.Space)) {
            GetComponent<Rigidbody>().AddForce (Vector3.up * forceUp);
            // Each step restarts a tilt tween: toward -35 degrees on x over 1.5 seconds while
            // climbing, toward 35 over 3.3 seconds otherwise.
            iTween.RotateTo (gameObject , iTween.Hash("x",-35, "time" , 1.5f));
        }else {
            iTween.RotateTo (gameObject , iTween.Hash("x",35, "time" ,3.3f));
        }
    }

    void OnTriggerEnter(Collider other) 
    {
       int life=PlayerPrefs.GetInt("Lifes");
        // With 3 lives a hit leaves 2 and starts the blink; with 0, or any count outside 1 to 3,
        // the run ends.
        if (other.gameObject.name == "Block") 
        {
            if(life == 1)
            {
                life=0;
                PlayerPrefs.SetInt("Lifes",life);
                Sounds.Instance.Life();
                GameObject go = Instantiate (psDeath, transform.localPosition, Quaternion.identity);
                go.SetActive(true);
                StartCoroutine(Blink());
            }
            else if(life == 2)
            {
                life=1;
                PlayerPrefs.SetInt("Lifes",life);
                Sounds.Instance.Life();
                GameObject go = Instantiate (psDeath, transform.localPosition, Quaternion.identity);
                go.SetActive(true);
                StartCoroutine(Blink());
            }
            else if(life == 3)
            {
                life=2;
                PlayerPrefs.SetInt("Lifes",life);
                Sounds.Instance.Life();
                GameObject go = Instantiate (psDeath, transform.localPosition, Quaternion.identity);
                go.SetActive(true);
                StartCoroutine(Blink());
            }
            else
            {
                 Sounds.Instance.Block();
                GameObject go = Instantiate (psDeath, transform.localPosition, Quaternion.identity);
                go.SetActive(true);
                Destroy (go,0.9f);
                // Turning off gravity and this component stops gravity and the per-step forces
                // while GameOver waits before reloading.
                gameObject.GetComponent<Rigidbody>().useGravity = false;
                gameObject.GetComponent<Wave>().enabled = false;
                StartCoroutine(GameOver());
            }
        }

        if (other.gameObject.name == "Ring") 
        {
            Sounds.Instance.RingSound();
            iTween.ScaleTo(other.gameObject , iTween.Hash("x" , 1.1 , "y" , 1.1 ,"z" , 1.1));
            // The score is kept in the field and mirrored into PlayerPrefs, where UiManager reads
            // it for the label and the best score.
            score = score+2 ;
            PlayerPrefs.SetInt("Score",score);
            //Instantiate ring points
            GameObject go = Instantiate(FloatingText);
            go.transform.SetParent(FloatingParent , false);
            bl_FloatingText.Info info = new bl_FloatingText.Info();
            Vector3 pos = camera.WorldToViewportPoint(transform.position);
            // Viewport y runs from 0 at the bottom to 1 at the top: at 0.7 the text floats up, at
            // 0.3 it floats down, with a small random sideways drift.
            float direction = pos.y > 0.5f ? 1 : -1;
            info.FloatDirection = new Vector3(Random.Range(-0.1f, 0.1f),direction, 0);
            info.Delay = 2;
            info.InitPosition = transform.position;
            info.Speed = 150;
            info.Text = "+2";
            go.GetComponent<bl_FloatingText>().Instance(info);
        }

        if (other.gameObject.name == "Sphere") 
        {
            Sounds.Instance.CoinSound();
            GameObject go = Instantiate(ps , transform.localPosition , Quaternion.identity);
            go.SetActive(true);
            // The count started from the saved total in Start, so coins accumulate across runs.
            coins++;
            PlayerPrefs.SetInt("Coin",coins);
            Destroy(other.gameObject);
            Destroy (go , 0.6f);
        }
        if (other.gameObject.name == "Quad") 
        {
            TileGenerator.Instance.SpawnTile();
        }
    }

    /// <summary>
    /// Toggles the renderer off and on four times in 0.1 second steps, about 0.8 seconds in all,
    /// ending visible.
    /// </summary>
    IEnumerator Blink()
    {
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<Renderer>().enabled = false;
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<Renderer>().enabled = true;
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<Renderer>().enabled = false;
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<Renderer>().enabled = true;
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<Renderer>().enabled = false;
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<Renderer>().enabled = true;
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<Renderer>().enabled = false;
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<Renderer>().enabled = true;
    }

    IEnumerator GameOver()
    {
        // Cleared before the wait so UiManager stops updating the score label at once; reloading
        // the active scene then rebuilds the level and runs both Start methods again.
        UiManager.playState = false;
        yield return new WaitForSeconds(0.85f);
        Scene scene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(scene.name);
    }
}
