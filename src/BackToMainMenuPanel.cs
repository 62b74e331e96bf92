/*
 * Toggles a menu panel each time Cancel is released and, while that panel is shown, loads the
 * MainMenu scene when Submit is released.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackToMainMenuPanel : MonoBehaviour
{
    /// <summary>
    /// Mirrors the panel's active state and starts false, so the first Cancel release shows the
    /// panel.
    /// </summary>
    private bool menuIsActive;

    public GameObject Panel;

    // Start is called before the first frame update
    void Start()
    {

    }

    void Update()
    {
        if (Input.GetButtonUp("Cancel"))
        {
            if (menuIsActive)
            {
                menuIsActive = false;
                Panel.SetActive(false);
            }
            else
            {
                menuIsActive = true;
                Panel.SetActive(true);
            }
        }

        if (Input.GetButtonUp("Submit")) 
        {
            if (menuIsActive) 
            {
                SceneManager.LoadScene("MainMenu");
            }
        }
    }
}
