/*
 * Turns a picked-up power-up into one of eight effects, chosen at random when it spawns. Start
 * instantiates a random visual prefab as a child, takes the name at the same index, and polls for
 * a player above it. Once the player enters its trigger, OnTriggerEnter gives it to the player and
 * hides it under them. BusterActivation later dispatches on busterName, and each effect ends by
 * calling DestroyBuster on the player and destroying this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Buster : MonoBehaviour
{
    public GameObject[] busters;
    public GameObject buster;
    public string busterName;
    /// <summary>
    /// False while it waits to be picked up; only SilverBomb sets it, which turns the trigger from
    /// pickup into collecting objects that have a Movement.
    /// </summary>
    public bool activation;
    public string[] bustersNames = {"Hammer", "Energy", "Weight", "Red", "Blue", "Green", "Yellow", "Silver"};
    public List<GameObject> destroyBoxes = new List<GameObject>();
    private GameObject _player;
    private GameObject _gameManager;

    private void Start()
    {
        _gameManager = GameObject.FindGameObjectWithTag("GameManager");
        // One index picks both the prefab and the name, so busters and bustersNames must line up;
        // an index past the eight names throws.
        int i = Random.Range(0, busters.Length);
        buster = Instantiate(busters[i]);
        buster.transform.parent = transform;
        buster.transform.position = transform.position;
        busterName = bustersNames[i];
        StartCoroutine(CheckUpPlayer());
    }

    private IEnumerator CheckUpPlayer()
    {
        while (true)
        {
            RaycastHit hit;
            // Every 0.3 real seconds, a player within 2 units along transform.up who has no buster
            // turns this collider into a trigger. The player can then enter it and fire
            // OnTriggerEnter. The loop runs for the object's lifetime.
            if (Physics.Raycast(transform.position, transform.up, out hit, 2) && hit.collider.CompareTag("Player"))
            {
                if (hit.collider.GetComponent<PlayerController>().buster == null)
                {
                    GetComponent<BoxCollider>().isTrigger = true;
                }
            }

            yield return new WaitForSecondsRealtime(0.3f);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !activation)
        {
            // Untagging and disabling the collider stop Box scans and Cell triggers from seeing it
            // again. The owning cell's count drops by one, and zero scale hides it while it rides
            // on the player.
            gameObject.tag = "Untagged";
            GetComponent<BoxCollider>().enabled = false;
            GetComponent<Movement>().cell.GetComponent<Cell>().ReductionCountBox();
            other.GetComponent<PlayerController>().TakeBuster(gameObject);
            transform.parent = other.transform;
            transform.position = other.transform.position;
            transform.localScale = Vector3.zero;
            transform.rotation = Quaternion.Euler(Vector3.zero);
            Destroy(buster);
        }

        // Reached only during the Silver effect: every object with a Movement that enters the
        // enlarged trigger is queued.
        if (other.GetComponent<Movement>() && activation)
        {
            destroyBoxes.Add(other.gameObject);
        }
    }

    public bool CheckUp()
    {
        RaycastHit hit;
        // Any collider within 2 units above counts, whatever its tag.
        if (Physics.Raycast(transform.position, transform.up, out hit, 2))
        {
            return true;
        }

        return false;
    }

    public void BusterActivation()
    {
        if (busterName == "Hammer")
        {
            HammerActivation();
        }

        else if (busterName == "Energy")
        {
            StartCoroutine(SuperJump());
        }

        else if (busterName == "Weight")
        {
            StartCoroutine(WeightActivation());
        }
        else if (busterName == "Silver")
        {
            StartCoroutine(SilverBomb());
        }
        else
        {
            // Red, Blue, Green and Yellow arrive here and are used directly as the colour to
            // clear, so they must equal the boxes' colorBox strings.
            StartCoroutine(DestroyColorBox(busterName));
        }
    }

    private void HammerActivation()
    {
        // After pickup the buster sits at the player's position, so the beam starts 1.9 units
        // above it.
        Vector3 playerRayPosition =
            new Vector3(transform.position.x, transform.position.y + 1.9f, transform.position.z);
        GameObject target = GetComponentInParent<PlayerController>().ThrowBeam(playerRayPosition);
        // If ThrowBeam finds nothing, the hammer is still used up.
        if (target != null)
        {
            StartCoroutine(target.GetComponent<Movement>().ObjectUpMovement());
            StartCoroutine(target.GetComponent<Movement>().DestroyListIEnumerator(1, _gameManager));
        }

        _player = GameObject.FindGameObjectWithTag("Player");
        _player.GetComponent<PlayerController>().DestroyBuster();
        Destroy(gameObject);
    }

    private IEnumerator SuperJump()
    {
        PlayerController playerController = GetComponentInParent<PlayerController>();
        playerController.superJump = true;
        StartCoroutine(_gameManager.GetComponent<GameController>().TimerBuster());
        // The effect lasts 10 real seconds regardless of Time.timeScale, while
        // GameController.TimerBuster runs alongside.
        yield return new WaitForSecondsRealtime(10);
        playerController.superJump = false;
        _player = GameObject.FindGameObjectWithTag("Player");
        _player.GetComponent<PlayerController>().DestroyBuster();
        Destroy(gameObject);
    }

    private IEnumerator SilverBomb()
    {
        GetComponent<BoxCollider>().enabled = true;
        activation = true;
        transform.parent = null;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<BoxCollider>().isTrigger = true;
        // Raised 2 units, detached, kinematic and scaled to 6 by 8 by 6, the trigger overlaps the
        // surrounding boxes. The 0.1 second wait lets physics report them into destroyBoxes before
        // they are destroyed.
        transform.position = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
        transform.localScale = new Vector3(6, 8, 6);
        yield return new WaitForSecondsRealtime(0.1f);
        foreach (var item in destroyBoxes)
        {
            StartCoroutine(item.GetComponent<Movement>().DestroyListIEnumerator(1, _gameManager));
        }

        _player = GameObject.FindGameObjectWithTag("Player");
        _player.GetComponent<PlayerController>().DestroyBuster();
        yield return new WaitForSecondsRealtime(0.1f);
        Destroy(gameObject);
    }

    private IEnumerator DestroyColorBox(string color)
    {
        GameObject[] boxes = GameObject.FindGameObjectsWithTag("Box");
        foreach (var item in boxes)
        {
            // Only boxes with boxInGame set are cleared; other boxes of that colour stay.
            if (item.GetComponent<Box>().boxInGame)
            {
                if (item.GetComponent<Box>().colorBox == color)
                {
                    StartCoroutine(item.GetComponent<Movement>().DestroyListIEnumerator(1, _gameManager));
                }
            }
        }

        yield return new WaitForSecondsRealtime(0.1f);
        _player = GameObject.FindGameObjectWithTag("Player");
        _player.GetComponent<PlayerController>().DestroyBuster();
        Destroy(gameObject);
    }

    private IEnumerator WeightActivation()
    {
        GetComponentInParent<PlayerController>().superPower = true;
        StartCoroutine(_gameManager.GetComponent<GameController>().TimerBuster());
        yield return new WaitForSecondsRealtime(10);
        _player = GameObject.FindGameObjectWithTag("Player");
        _player.GetComponent<PlayerController>().superPower = false;
        _player.GetComponent<PlayerController>().DestroyBuster();
        Destroy(gameObject);
    }
}
