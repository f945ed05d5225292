/*
 * Handles objects entering the trigger on the player's head. A buster arriving while the player
 * holds none becomes a trigger and passes through. Any other box or buster is destroyed for 5
 * points if the player is jumping and it is not heavy; otherwise the game ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeadTrigger : MonoBehaviour
{
    public GameObject player;
    public GameObject gameManager;
    public GameObject cameraGameObject;

    private void OnTriggerEnter(Collider other)
    {
        GameObject otherObject = other.gameObject;
        if (otherObject.CompareTag("Buster") && player.GetComponent<PlayerController>().buster == null)
        {
            otherObject.GetComponent<BoxCollider>().isTrigger = true;
        }
        else if (otherObject.CompareTag("Box") ||
                 (otherObject.CompareTag("Buster") && player.GetComponent<PlayerController>().buster != null))
        {
            if (player.GetComponent<PlayerController>().jump && !otherObject.GetComponent<Movement>().heavyCrate)
            {
                StartCoroutine(otherObject.GetComponent<Movement>().DestroyListIEnumerator(5, gameManager));
            }
            else
            {
                StartCoroutine(LosePlayer());
            }
        }
    }

    private IEnumerator LosePlayer()
    {
        gameManager.GetComponent<GameController>().DeadInterface();
        // Zero scale hides the head while the death sound plays.
        GetComponent<Transform>().localScale = Vector3.zero;
        cameraGameObject.GetComponent<AudioSource>().enabled = false;
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            player.GetComponent<AudioSource>().Play();
        }

        // Waits the clip's length in real time even when sound is off.
        yield return new WaitForSecondsRealtime(player.GetComponent<AudioSource>().clip.length);
        Destroy(gameObject);
    }
}
