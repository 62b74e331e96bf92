/*
 * A small on-screen indicator: each note event shows that note's controller sprite. Once more than
 * one second passes without another note, it falls back to controllerSprites[0].
 */
using UnityEngine;
using UnityEngine.UI;

using Lean.Transition.Method;

public class MusicUISmall : MonoBehaviour
{

    public Sprite[] controllerSprites;

    public Image musicUISmall;

    private float timePassed;

    // Start is called before the first frame update
    void Start()
    {
        EventManager.Instance().RegisterForNoteEvent(OnNoteEvent);
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnNoteEvent);
    }

    private void OnNoteEvent(NoteEvent.Note playedNote)
    {
        musicUISmall.sprite = controllerSprites[(int)playedNote];
        // Restarting the timer keeps the sprite up for a full second after the latest note.
        timePassed = 0;
    }

    // Update is called once per frame
    void Update()
    {
        timePassed += Time.deltaTime;

        if (timePassed > 1) {
            musicUISmall.sprite = controllerSprites[0];
        }
    }
}
