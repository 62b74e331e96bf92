/*
 * Button handlers for the main menu: load level select, quit, or start the first level after
 * telling MainMenuMusic to fade and destroy itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenu : MonoBehaviour
{

    public UnityEngine.UI.Button startButton;
    public UnityEngine.UI.Button levelSelectButton; // Not needed anymore, after design rework
    public UnityEngine.UI.Button quitButton;

    private void Update()
    {
        // Selecting the start button again whenever focus is lost keeps the menu usable with a
        // controller or keyboard.
        if (EventSystem.current.currentSelectedGameObject == null) {
            startButton.Select();
        }
    }

    public void LoadLevelSelect()
    {
        SceneManager.LoadScene("LevelSelect");
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void StartNewGame()
    {
        GameObject.Find("MainMenuMusic").GetComponent<MainMenuMusic>().FadeAndDestroy();
        SceneManager.LoadScene("Blocking_Level0");
    }
}
