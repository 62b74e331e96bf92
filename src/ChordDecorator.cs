/*
 * Answers a note by playing each entry of notes at the set octave, instrument and velocity. It
 * always uses this component's own beat field, not the beat passed in.
 */
using System;
using UnityEngine;

public class ChordDecorator : MusicDecorator
{
    [Range(0,127)]
    public int velocity = 100;
    public NoteEvent.Note[] notes;
    public NoteEvent.Beat beat;
    public NotePlayer.MidiInstrument instrument;
    
    public int octave;

    public override void DecorateNote(NoteEvent.Note note, NoteEvent.Beat beat, int beatsPerMinute)
    {
        print("I will decorate the note: " + note.ToString() + " with a chord");

        foreach (NoteEvent.Note n in notes)
        {
            notePlayer.PlayNote(n, octave, this.beat, beatsPerMinute, instrument, velocity);
        }
    }

    void Start()
    {
        // This Start hides the base one, so it calls it to fetch the shared NotePlayer before
        // DecorateNote can play anything.
        base.Start();
    }

    void Update()
    {

    }
}
