using UnityEngine;

public class LockedMusicStone : MusicStone
{
    public NoteEvent.Note lockedNote;
    
    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        // Runs after base.Start so the fixed note replaces whatever the base setup left.
        note = lockedNote;
        text.text = note.ToString();
    }
}
