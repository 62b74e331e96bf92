/*
 * Sounds notes through a MidiStreamPlayer on channel 0. Each play first sends a patch change to
 * select the instrument, then a NoteOn whose duration ends the note. Pitch is 59 or 71 plus
 * GetSemiTone(note), and the octave overload of PlayNote adds 12 per octave. PlayEndlessNote keeps
 * its NoteOn in notePlaying so StopEndlessNote can cut it before its sustain runs out. Start also
 * loads per-note audio clip lists from Resources into two dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using MidiPlayerTK;
using static NoteEvent;

public class NotePlayer : MonoBehaviour
{

    /// <summary>
    /// These values are sent as patch numbers in PatchChange events.
    /// </summary>
    public enum MidiInstrument {Esthers_Panflute = 127, Stone_Voices = 0, Grand_Piano=8, Marimba = 9, Celeste = 10, Vibraphone = 11, Music_Box = 12, Dulcimer=15, Nylon_Guitar = 24, Steel_Guitar=25, Acoustic_Bass = 32, Double_Bass=43, Pizzicato_Strings = 45, Concert_Choir=52}
    
    private AudioSource audioSource;
    
    private MPTKEvent notePlaying;
    public MidiStreamPlayer midiPlayer;

    public readonly Dictionary<Note, AudioClip[]> PLAYER_NOTE_LIST;
    public readonly Dictionary<Note, AudioClip[]> MUSICSTONE_NOTE_LIST;

    /// <summary>
    /// The constructor only creates the dictionaries; Unity calls Start later to fill them, so they
    /// stay empty until then.
    /// </summary>
    public NotePlayer()
    {
        MUSICSTONE_NOTE_LIST = new Dictionary<Note, AudioClip[]>();
        PLAYER_NOTE_LIST = new Dictionary<Note, AudioClip[]>();
    }
    
    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // Selects bank 0 on channel 0 before any patch change is sent.
        midiPlayer.MPTK_PlayEvent(new MPTKEvent()
        {
            Command = MPTKCommand.ControlChange,
            Controller = MPTKController.BankSelect,
            Value = 0,
            Channel = 0
        });
        
        // Dictionary.Add throws on a duplicate key, so Start must run only once per instance.
        PLAYER_NOTE_LIST.Add(Note.C, Resources.LoadAll<AudioClip>("audio/panflute/c"));
        PLAYER_NOTE_LIST.Add(Note.D, Resources.LoadAll<AudioClip>("audio/panflute/d"));
        PLAYER_NOTE_LIST.Add(Note.E, Resources.LoadAll<AudioClip>("audio/panflute/e"));
        PLAYER_NOTE_LIST.Add(Note.F, Resources.LoadAll<AudioClip>("audio/panflute/f"));
        PLAYER_NOTE_LIST.Add(Note.G, Resources.LoadAll<AudioClip>("audio/panflute/g"));
        PLAYER_NOTE_LIST.Add(Note.A, Resources.LoadAll<AudioClip>("audio/panflute/a"));
        PLAYER_NOTE_LIST.Add(Note.H, Resources.LoadAll<AudioClip>("audio/panflute/h"));
        PLAYER_NOTE_LIST.Add(Note.C2, Resources.LoadAll<AudioClip>("audio/panflute/c2"));
        
        MUSICSTONE_NOTE_LIST.Add(Note.C, Resources.LoadAll<AudioClip>("audio/musicStone/c"));
        MUSICSTONE_NOTE_LIST.Add(Note.D, Resources.LoadAll<AudioClip>("audio/musicStone/d"));
        MUSICSTONE_NOTE_LIST.Add(Note.E, Resources.LoadAll<AudioClip>("audio/musicStone/e"));
        MUSICSTONE_NOTE_LIST.Add(Note.F, Resources.LoadAll<AudioClip>("audio/musicStone/f"));
        MUSICSTONE_NOTE_LIST.Add(Note.G, Resources.LoadAll<AudioClip>("audio/musicStone/g"));
        MUSICSTONE_NOTE_LIST.Add(Note.A, Resources.LoadAll<AudioClip>("audio/musicStone/a"));
        MUSICSTONE_NOTE_LIST.Add(Note.H, Resources.LoadAll<AudioClip>("audio/musicStone/h"));
        MUSICSTONE_NOTE_LIST.Add(Note.C2, Resources.LoadAll<AudioClip>("audio/musicStone/c2"));
    }

    private void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void PlayPlayerNote(Note note)
    {
        var noteList = PLAYER_NOTE_LIST[note];
        if (noteList != null)
        {
            // Plays only the first clip in the note's list.
            audioSource.clip = noteList[0];
            audioSource.Play();
        }
    }

    private void PlayMidiNote()
    {
        notePlaying = new MPTKEvent()
        {
            Command = MPTKCommand.PatchChange,
            Value = 76,
            Channel = 0,
            Duration = 10,
            Velocity = 100
        };
        midiPlayer.MPTK_PlayEvent(notePlaying);

        
        notePlaying = new MPTKEvent()
        {
            Command = MPTKCommand.NoteOn,
            Value = 60,
            Channel = 0,
            Duration = 1000,
            Velocity = 100
        };
        midiPlayer.MPTK_PlayEvent(notePlaying);
    }

    public void PlayNote(Note note, int octave, Beat beat, float beatsPerMinute, MidiInstrument instrument, int velocity)
    {
        var midiEvent = new MPTKEvent()
        {
            Command = MPTKCommand.PatchChange,
            Value = (int) instrument,
            Channel = 0,
            Duration = 10,
            Velocity = 100
        };
        midiPlayer.MPTK_PlayEvent(midiEvent);

        // 12 semitones per octave: octave 1 adds 12 and -1 subtracts 12. With base 59, octave 1
        // gives 71 plus GetSemiTone(note), the same pitch the other overloads use.
        var shiftedOctave = 12 * octave;
        
        //4 * 60 / bpm = whole note time
        //whole note time / beet = duration
        float duration = 60000 / beatsPerMinute * 4 / (int) beat;
        // At 100 beats per minute, 60000 / 100 * 4 = 2400 for a whole note, which is divided by
        // the beat's integer value. For example, a value of 4 gives 600.
        midiEvent = new MPTKEvent()
        {
            Command = MPTKCommand.NoteOn,
            Value = 59 + shiftedOctave + GetSemiTone(note),
            Channel = 0,
            Duration = (long) duration,
            Velocity = velocity
        };
        midiPlayer.MPTK_PlayEvent(midiEvent);
    }

    /// <summary>
    /// Overload without an octave, using a fixed base of 71 and velocity 100.
    /// </summary>
    public void PlayNote(Note note, Beat beat, float beatsPerMinute, MidiInstrument instrument)
    {
        var midiEvent = new MPTKEvent()
        {
            Command = MPTKCommand.PatchChange,
            Value = (int) instrument,
            Channel = 0,
            Duration = 10,
            Velocity = 100
        };
        midiPlayer.MPTK_PlayEvent(midiEvent);
        
        //4 * 60 / bpm = whole note time
        //whole note time / beet = duration
        float duration = 60000 / beatsPerMinute * 4 / (int) beat;
        midiEvent = new MPTKEvent()
        {
            Command = MPTKCommand.NoteOn,
            Value = 71 + GetSemiTone(note),
            Channel = 0,
            Duration = (long) duration,
            Velocity = 100
        };
        midiPlayer.MPTK_PlayEvent(midiEvent);
    }

    /// <summary>
    /// sustain becomes the NoteOn duration, so the note ends by itself unless it is stopped
    /// earlier.
    /// </summary>
    public void PlayEndlessNote(Note note, int midiPatch, int sustain)
    {
        notePlaying = new MPTKEvent()
        {
            Command = MPTKCommand.PatchChange,
            Value = midiPatch,
            Channel = 0,
            Duration = 10,
            Velocity = 100
        };
        midiPlayer.MPTK_PlayEvent(notePlaying);

        
        // Only the NoteOn is kept in notePlaying, and each call replaces the reference, so
        // StopEndlessNote can reach only the latest note.
        notePlaying = new MPTKEvent()
        {
            Command = MPTKCommand.NoteOn,
            Value = 71 + GetSemiTone(note),
            Channel = 0,
            Duration = sustain,
            Velocity = 100
        };
        midiPlayer.MPTK_PlayEvent(notePlaying);
    }

    public void StopEndlessNote()
    {
        // Nulling after the stop makes repeated calls do nothing, since MusicInterface may call
        // this every frame a control is at rest.
        if (notePlaying != null)
        {
            midiPlayer.MPTK_StopEvent(notePlaying);
            notePlaying = null;
        }
    }
}
