/*
 * Lets the player feed notes straight into the MusicObject on the same GameObject. A note counts
 * only while the player is near, the object is still and editing is enabled globally, and changes
 * in proximity toggle the object's highlight.
 */
using UnityEngine;

public class DirectManipulation : PlayerInteractionComponent
{
    private bool isPlayerNearObject;


    public override void OnPlayerNoteEvent(NoteEvent.Note note)
    {
        if (isPlayerNearObject && !musicObject.GetIsMoving() && GameControlls.PLAYER_CAN_EDIT_OBJECTS)
        {
            musicObject.AddNoteToStack(note);
            // Clearing the flag after the note means a move clamped at a range limit does not send
            // the object back to its start when it arrives.
            musicObject.SetOutOfRangeMovement(false);
        }
    }

    public override void SetPlayerNearObject(bool isPlayerNear)
    {
        isPlayerNearObject = isPlayerNear;

        if (isPlayerNear)
        {
            musicObject.HighlightObject();
            
        } else
        {
            musicObject.DeHighlightObject();
        }

        if (!isPlayerNear)
        {
            musicObject.IsSolved();
        }
    }

    void Start()
    {
        musicObject = gameObject.GetComponent<MusicObject>();

        musicObject.SetHighlightColor(0f, 0.05f, 0.1411765f);
        // With this off, a platform ignores an interval that would leave its range instead of
        // clamping to the limit.
        musicObject.SetAllowOutOfRangeMovement(false);
    }

    void Update()
    {

    }
}
