/*
 * Loads the scene named "Game" when its public method is called.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class StartButton : MonoBehaviour
{
    public void LoadSceneByName()
    {
        SceneManager.LoadScene("Game");
    }
}
