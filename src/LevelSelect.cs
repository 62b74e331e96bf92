/*
 * Level buttons load a level chosen by their own GameObject name, after fading out and removing
 * the MainMenuMusic object. Update keeps controller navigation working by selecting the return
 * button whenever nothing is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections;

public class LevelSelect : MonoBehaviour
{

    public UnityEngine.UI.Button returnToMainMenuButton;

    private void Update()
    {
        if (EventSystem.current.currentSelectedGameObject == null) {
            
            returnToMainMenuButton.Select();
        }
    }

    public void SelectLevel() {
        // Names Level0 to Level4 map to the scenes Blocking_Level0 to Blocking_Level4; any other
        // name loads MainMenu at once, without the music fade.
        switch (gameObject.name) { //get GameObject name
            case "Level0":
                StartCoroutine(WaitAndLoadLevel("Blocking_Level0"));
                break;

            case "Level1":

                StartCoroutine(WaitAndLoadLevel("Blocking_Level1"));
                break;

            case "Level2":
                StartCoroutine(WaitAndLoadLevel("Blocking_Level2"));
                break;

            case "Level3":
                StartCoroutine(WaitAndLoadLevel("Blocking_Level3"));
                break;

            case "Level4":
                StartCoroutine(WaitAndLoadLevel("Blocking_Level4"));
                break;

            default:
                SceneManager.LoadScene("MainMenu");
                break;
        }
    }

    IEnumerator WaitAndLoadLevel(string levelName)
    {
        var musicSource = GameObject.Find("MainMenuMusic").GetComponent<AudioSource>();
        StartCoroutine(AudioUtils.FadeOut(musicSource, 1));
        // The 1 s wait matches the fade length, so the music has faded before its object is
        // destroyed and the scene changes.
        yield return new WaitForSeconds(1);
        Destroy(GameObject.Find("MainMenuMusic"));

        SceneManager.LoadScene(levelName);
    }
}
