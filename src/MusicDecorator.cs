/*
 * Base for components that add sound to a played note; its Start looks up the NotePlayer that
 * subclasses play through.
 */
using UnityEngine;

public abstract class MusicDecorator : MonoBehaviour
{
    protected NotePlayer notePlayer;

    public abstract void DecorateNote(NoteEvent.Note note, NoteEvent.Beat beat, int beatsPerMinute);

    protected void Start()
    {
        notePlayer = GameObject.FindWithTag("NotePlayer").GetComponent<NotePlayer>();
    }

    void Update()
    {

    }
}
