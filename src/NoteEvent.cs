/*
 * A UnityEvent carrying a Note, together with the note and beat enums and two helpers over them.
 */
using UnityEngine.Events;

public class NoteEvent : UnityEvent<NoteEvent.Note> {

    public enum Note {
        C = 1,
        D,
        E,
        F,
        G,
        A,
        H,
        C2,
        // A rest in a stone's melody: it sounds nothing, but its event is still raised.
        Rest
    }

    public enum Beat {
        One = 1,
        Half = 2,
        Quarter = 4,
        Eigth = 8,
        Sixteenth = 16
    }

    /// <summary>
    /// Maps each note to a semitone position; e.g. C is 1 and C2 is 13, twelve apart. Rest and any
    /// other value give 0.
    /// </summary>
    public static int GetSemiTone(Note note) {
        switch (note)
        {
            case Note.C:
                return 1;
            case Note.D:
                return 3;
            case Note.E:
                return 5;
            case Note.F:
                return 6;
            case Note.G:
                return 8;
            case Note.A:
                return 10;
            case Note.H:
                return 12;
            case Note.C2:
                return 13;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Subtracts the enum values, so the result counts scale steps, not semitones; e.g. C (1) to G
    /// (5) gives 4. An unset value of 0 gives 0.
    /// </summary>
    public static int getInterval(Note firstNote, Note secondNote)
    {
        if (firstNote == 0 || secondNote == 0)
            return 0;

        return secondNote - firstNote;
    }
}
