/*
 * Shows the controller sprite for the last played note on an Image, driven by note events from
 * EventManager. It registers for those events in Start and unregisters in OnDestroy.
 */
using UnityEngine;

using UnityEngine.UI;
using Lean.Transition.Method;

public class MusicUIController : MonoBehaviour
{
    protected NoteEvent.Note note;

    public Sprite[] controllerSprites;

    public Sprite[] startGamesSprites;

    public NoteEvent.Note[] startGameNotes;
    private Sprite currentControllerSprite;
    public Image musicUISprite;

    public AudioSource mainMenuTheme;

    int index;

    // Start is called before the first frame update
    void Start()
    {
        index = 0;


        EventManager.Instance().RegisterForNoteEvent(OnNoteEvent);
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnNoteEvent);
    }

    private void OnNoteEvent(NoteEvent.Note playedNote)
    {
        index = 0;
        // The note's integer value indexes controllerSprites, so the array needs an entry for
        // every note value.
        musicUISprite.sprite = controllerSprites[(int)playedNote];
    }

    // Update is called once per frame
    void Update()
    {

    }
}
