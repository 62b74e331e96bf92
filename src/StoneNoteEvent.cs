/*
 * A UnityEvent carrying a stone id string and a note, raised through EventManager.
 */
using UnityEngine.Events;


public class StoneNoteEvent : UnityEvent<string, NoteEvent.Note>
{


}
