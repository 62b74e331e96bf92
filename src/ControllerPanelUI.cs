using UnityEngine;
using UnityEngine.UI;

/*
Class that is responsible for handling the controller panel managing wich sheets are shown.
 */
public class ControllerPanelUI : MonoBehaviour
{
    private bool isActive;

    public GameObject controllerPanel;

    private int currentAnimationIndex;

    public string[] unlockAnimationNames;

    // Update is called once per frame
    void Update()
    {
     
        //Checks wether the player wants to open the controller Panel with Joystick X or with the 'x' key
        if (Input.GetButtonDown("showControllerMenu"))
        {
            SetPanelActive(!isActive);
        }

    }

    /*
    * Set the controller Panel either active or inactive.
    * 
    * @param active - should controller panel be active or not
    */
    public void SetPanelActive(bool active)
    {
        controllerPanel.SetActive(active);
        isActive = active;
    }

    /*
    * Controls the unlock of notes in the controller panel i.e. activating the animation
    * that is assigned to be next in the array of animation names which is attached from the UI
    */
    public void UnlockNote()
    {
        // Animations play in array order, one per call. More calls than entries run past the end
        // of the array.
        controllerPanel.GetComponent<Animator>().Play(unlockAnimationNames[currentAnimationIndex]);
        currentAnimationIndex++;
    }


}
