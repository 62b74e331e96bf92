/*
 * Shows on a platform the last note played by its matching music stone, and clears it when the
 * puzzle's reset id arrives. Both ids are built in Start from puzzleID and stoneID.
 */
using TMPro;
using UnityEngine;

public class NotePlatform : MonoBehaviour
{
    public TextMeshPro text;
    public int stoneID;
    public int puzzleID;
    private string stoneIDString;
    private string resetString;
    // Start is called before the first frame update
    void Start()
    {
        stoneIDString = puzzleID + "_" + stoneID;
        resetString = StartSequencePlatform.RESET_STRING + puzzleID;
        EventManager.Instance().RegisterForStoneNoteEvent(OnMusicStoneNote);
    }

    private void OnMusicStoneNote(string id, NoteEvent.Note note)
    {
        // A rest from this stone leaves the shown text unchanged.
        if (id == stoneIDString && note != NoteEvent.Note.Rest)
        {
            text.text = note.ToString();
        }
        else if (id == resetString)
        {
            text.text = "";
        }
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnregisterForStoneNoteEvent(OnMusicStoneNote);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    
}
