using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

/*	
	Class/Script for handling the fadeout animation from a level to the next level.
	To call the animation add this: FadingScreen.GetInstance().FadeOut(nextLevel);

    Singelton Class that can be accessed via "FadingScreen.GetInstance()"
*/
public class FadingScreen : MonoBehaviour
{
    private static FadingScreen singleTonFadingScreen;

    public GameObject transitionButton;

    public TextMeshProUGUI numberOfCollectablesText;

    private Animator animator;
    private string nextLevelString;

    private int numberOfCollectables;

    // Start is called before the first frame update
    public void Start()
    {
        animator = GetComponent<Animator>();
        transitionButton.SetActive(false);
    }

    void Update()
    {
        // check if levelselect button is active and if the player pressed space to go to the next level
        if (transitionButton.activeSelf && Input.GetButton("Submit"))
        {
            // Submit only loads the level once FadeOut has shown the transition button, so
            // nextLevelString is set by then.
            SceneManager.LoadScene(nextLevelString);
        }
    }

    /* 
	* This is called when the player finishes a level.
    * It triggers the color "fadeout" animation and shows the final success menu.
    * The next level and the amount of collected collectables are saved here 
    * so that the success menu can load the correct level and display the correct collectables.
    */
    public void FadeOut(string nextLevel)
    {
        nextLevelString = nextLevel;
        animator.SetTrigger("FadeOut");
        transitionButton.SetActive(true);
        // The count is read when the fade starts; collectables added afterwards are not shown.
        numberOfCollectablesText.text = numberOfCollectables.ToString();
    }

    /**
    * Usage: Call this method everytime a collectable is picked up
    */
    public void AddCollectable()
    {
        numberOfCollectables++;
    }

    /**
    * This is how you get access to the singleton FadingScreen.
    */
    public static FadingScreen GetInstance()
    {
        // Cached after the first lookup; a cached instance from a scene that was unloaded is
        // treated as destroyed by Unity's null check.
        if (singleTonFadingScreen != null)
        {
            return singleTonFadingScreen;
        }

        singleTonFadingScreen = FindObjectOfType<FadingScreen>();
        if (singleTonFadingScreen == null)
        {
            // If no FadingScreen is in the scene, a plain constructed instance is returned, which
            // has no animator.
            singleTonFadingScreen = new FadingScreen();
        }
        return singleTonFadingScreen;
    }
}
