using UnityEngine;

//The interactive tutorial first prompts the player to play a note.
//If the player responds in ways of standing on the lightpillar and playing music, the light responds with new text attached accordingly.
public class InteractiveTutorialLight : MonoBehaviour, IPlayerDetector
{

    private bool playerNearMusicStone;

    public GameObject tutorialText;
    public GameObject text1;
    public GameObject text2;

    private bool isInStage2;

    // Start is called before the first frame update
    void Start()
    {
        EventManager.Instance().RegisterForNoteEvent(OnNoteEvent);
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnNoteEvent);
    }

    /// <summary>
    /// Notes count only while the player is reported near the stone through SetPlayerNearObject.
    /// </summary>
    public void OnNoteEvent(NoteEvent.Note note)
    {
        // Only after the player has moved, when near the music stone and played a note
        if (playerNearMusicStone)
        {
            TriggerNextTutorialStage();
        }
    }

    private void TriggerNextTutorialStage()
    {
        // The stage 2 switch happens only once; later notes do nothing.
        if (!isInStage2) {
            isInStage2 = true;

            text1.SetActive(false);
            text2.SetActive(true);
            GetComponent<Animator>().SetTrigger("GotoSpiral");

        }
    }

    public void SetPlayerNearObject(bool isPlayerNear)
    {
        playerNearMusicStone = isPlayerNear;
    }

    /// <summary>
    /// The tutorial text is shown and hidden together with this component.
    /// </summary>
    public void OnEnable()
    {
        tutorialText.SetActive(true);
    }

    public void OnDisable()
    {
        tutorialText.SetActive(false);
    }
}
