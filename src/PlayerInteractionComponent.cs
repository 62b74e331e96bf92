using UnityEngine;

public abstract class PlayerInteractionComponent : MonoBehaviour
{
    /// <summary>
    /// Set by subclasses; the base class never assigns it.
    /// </summary>
    protected MusicObject musicObject;

    /// <summary>
    /// handle when the player is in range of the object.
    /// </summary>
    /// <param name="isPlayerNear"></param>
    public abstract void SetPlayerNearObject(bool isPlayerNear);

    /// <summary>
    /// handle when the player plays a note.
    /// </summary>
    /// <param name="note"></param>
    public abstract void OnPlayerNoteEvent(NoteEvent.Note note);
}
