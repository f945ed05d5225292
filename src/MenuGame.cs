/*
 * Menu button handler that resets the time scale and loads the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuGame : MonoBehaviour
{
    public void PlayGame()
    {
        Time.timeScale = 1;
        SceneManager.LoadSceneAsync("game");
    }
}
