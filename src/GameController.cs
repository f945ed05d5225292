/*
 * Runs one round of the game scene. Start drops 20 to 39 random boxes, one per frame, onto cells
 * holding fewer than five, then places and shows the player on such a cell. A second loop
 * meanwhile spawns cranes at an interval that shrinks toward 1.75 seconds. Other objects raise the
 * score, which is shown every frame; DestroyBoxes scores matched sets. The remaining methods swap
 * or blink the buster icon and switch the pause, restart and death panels and the time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Kept so DeadInterface can stop the crane loop; the initial spawn coroutine is not stored.
    /// </summary>
    private IEnumerator spawnCrane;

    public GameObject cranePrefab;
    public float timeSpawnCrane;
    public GameObject player;
    public GameObject busterButton;
    public int score;
    public Text scoreText;
    public GameObject[] boxes;
    public Sprite[] busterImage;
    public GameObject iconBuster;
    public GameObject gameInterfase;
    public GameObject pauseInterfase;
    public GameObject deadInterface;
    public Text deadScore;

    private void Start()
    {
        StartCoroutine(StartGameSpawn());
        spawnCrane = SpawnCrane();
        StartCoroutine(spawnCrane);
    }

    /// <summary>
    /// Shows the icon and button and maps the name to a sprite index from 0 to 7; only Energy gets
    /// a taller 80×120 icon. An unknown name still shows both but keeps the old sprite and size.
    /// </summary>
    public void BusterImage(string nameBuster)
    {
        iconBuster.SetActive(true);
        busterButton.SetActive(true);
        if (nameBuster == "Hammer")
        {
            iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            iconBuster.GetComponent<Image>().sprite = busterImage[0];
        }
        else if (nameBuster == "Energy")
        {
            iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 120);
            iconBuster.GetComponent<Image>().sprite = busterImage[1];
        }
        else if (nameBuster == "Weight")
        {
            iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            iconBuster.GetComponent<Image>().sprite = busterImage[2];
        }
        else if (nameBuster == "Red")
        {
            iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            iconBuster.GetComponent<Image>().sprite = busterImage[3];
        }
        else if (nameBuster == "Blue")
        {
            iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            iconBuster.GetComponent<Image>().sprite = busterImage[4];
        }
        else if (nameBuster == "Green")
        {
            iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            iconBuster.GetComponent<Image>().sprite = busterImage[5];
        }
        else if (nameBuster == "Yellow")
        {
            iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            iconBuster.GetComponent<Image>().sprite = busterImage[6];
        }
        else if (nameBuster == "Silver")
        {
            iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            iconBuster.GetComponent<Image>().sprite = busterImage[7];
        }
    }

    /// <summary>
    /// Hides the button, then blinks the icon every half second in real time, so it keeps going
    /// while paused; ten passes take 10 seconds. It ends with the icon active but zero-sized and
    /// with no sprite.
    /// </summary>
    public IEnumerator TimerBuster()
    {
        int timerBuster = 10;
        busterButton.SetActive(false);
        while (true)
        {
            iconBuster.SetActive(true);
            yield return new WaitForSecondsRealtime(0.5f);
            iconBuster.SetActive(false);
            yield return new WaitForSecondsRealtime(0.5f);
            timerBuster--;
            if (timerBuster <= 0)
            {
                break;
            }
        }

        iconBuster.SetActive(true);
        iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        iconBuster.GetComponent<Image>().sprite = null;
    }

    /// <summary>
    /// Clears the icon the way TimerBuster ends, without the blinking.
    /// </summary>
    public void DestroyBuster()
    {
        busterButton.SetActive(false);
        iconBuster.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        iconBuster.GetComponent<Image>().sprite = null;
    }

    private IEnumerator StartGameSpawn()
    {
        // Waiting to the end of the first frame lets the scene objects' Start methods run before
        // the cells are read.
        yield return new WaitForEndOfFrame();
        GameObject[] cells = GameObject.FindGameObjectsWithTag("Cell");
        List<GameObject> freeCell = new List<GameObject>();
        // Integer Random.Range excludes the top value, so this gives 20 to 39 boxes.
        int numberBoxes = Random.Range(20, 40);
        for (int i = 0; i < numberBoxes; i++)
        {
            freeCell = new List<GameObject>();
            foreach (GameObject c in cells)
            {
                if (c.GetComponent<Cell>().countBox < 5)
                {
                    freeCell.Add(c);
                }
            }

            int numberCell = Random.Range(0, freeCell.Count);
            Vector3 cellPosition = freeCell[numberCell].transform.position;
            // Drop height rises by 2 for each box already in the cell: countBox 3 gives y 7.
            int height = freeCell[numberCell].GetComponent<Cell>().countBox * 2 + 1;
            Vector3 boxSpawnPosition = new Vector3(cellPosition.x, height, cellPosition.z);
            GameObject box = Instantiate(boxes[Random.Range(0, boxes.Length)], boxSpawnPosition, Quaternion.identity);
            box.GetComponent<Rigidbody>().isKinematic = false;
            if (box.GetComponent<Box>())
            {
                box.GetComponent<Box>().boxInGame = true;
            }

            // One box per frame, so each scan for free cells runs a frame after the previous
            // spawn.
            yield return new WaitForEndOfFrame();
            freeCell.Clear();
        }

        freeCell = new List<GameObject>();
        foreach (GameObject c in cells)
        {
            if (c.GetComponent<Cell>().countBox < 5)
            {
                freeCell.Add(c);
            }
        }

        int numberFreeCell = Random.Range(0, freeCell.Count);
        Vector3 freeCellPosition = freeCell[numberFreeCell].transform.position;
        // The player stands at countBox * 2, without the +1 used for boxes.
        int heightPlayer = freeCell[numberFreeCell].GetComponent<Cell>().countBox * 2;
        Vector3 playerSpawnPosition = new Vector3(freeCellPosition.x, heightPlayer, freeCellPosition.z);
        player.transform.position = playerSpawnPosition;
        player.SetActive(true);
    }

    private void Update()
    {
        scoreText.text = "Score: " + score;
    }

    private IEnumerator SpawnCrane()
    {
        while (true)
        {
            // A scaled-time wait, so no cranes spawn while paused. The interval drops 0.01 per
            // crane until it is no longer above 1.75; from 3 seconds that takes about 125 cranes.
            yield return new WaitForSeconds(timeSpawnCrane);
            if (timeSpawnCrane > 1.75f)
            {
                timeSpawnCrane -= 0.01f;
            }

            Instantiate(cranePrefab);
        }
    }

    public void ButtonBusterStart()
    {
        player.GetComponent<PlayerController>().buster.GetComponent<Buster>().BusterActivation();
    }

    public void DestroyBoxes(List<GameObject> boxes)
    {
        // Keeps distinct boxes by reference, so a box listed twice counts once.
        List<GameObject> checkedBoxes = new List<GameObject>();
        for (int i = 0; i < boxes.Count; i++)
        {
            bool check = false;
            foreach (GameObject checkedBox in checkedBoxes)
            {
                if (checkedBox == boxes[i])
                {
                    check = true;
                    break;
                }
            }

            if (!check)
            {
                checkedBoxes.Add(boxes[i]);
            }
        }

        // Only sets of three or more score; each box adds the set size, so three boxes give 3 × 3
        // = 9 points.
        if (checkedBoxes.Count > 2)
        {
            foreach (GameObject box in checkedBoxes)
            {
                // The coroutine runs on this controller, which is also passed in as the owner of
                // the score.
                StartCoroutine(box.GetComponent<Movement>().DestroyListIEnumerator(checkedBoxes.Count, gameObject));
            }
        }
    }

    public void PauseOn()
    {
        // Time scale 0 stops scaled waits and deltaTime motion, while real-time waits such as the
        // buster blink go on.
        Time.timeScale = 0;
        gameInterfase.SetActive(false);
        pauseInterfase.SetActive(true);
    }

    public void PauseOff()
    {
        Time.timeScale = 1;
        pauseInterfase.SetActive(false);
        gameInterfase.SetActive(true);
    }

    public void RestartButton()
    {
        // Time scale is global and survives a scene load, so it is reset before reloading.
        Time.timeScale = 1;
        gameInterfase.SetActive(false);
        SceneManager.LoadSceneAsync("game");
    }

    public void DeadInterface()
    {
        // Stops only new cranes; cranes already spawned finish their trips.
        StopCoroutine(spawnCrane);
        gameInterfase.SetActive(false);
        deadInterface.SetActive(true);
        deadScore.text = "Score: " + score;
    }
}
