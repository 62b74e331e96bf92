/*
 * Holds global feature flags as static readonly values, plus a MIDI stream player reference.
 * PlayMidiNote sends a MidiPlayerTK patch change on channel 0, then a note-on for note number 60
 * on that same channel.
 */
using UnityEngine;
using MidiPlayerTK;
public class GameControlls : MonoBehaviour {

    public static readonly bool PLAYER_CAN_EDIT_OBJECTS = true;
    public static readonly bool OBJECTS_RESPOND_WITH_INTERVAL = false;
    public static readonly bool SHOW_CIRCLE_INTERVAL_DISPLAY = false;
    public static readonly bool SHOW_NUMERIC_INTERVAL_DISPLAY = false;

    public GameObject musicInterface;

    public MidiStreamPlayer midiStreamPlayer;
    MPTKEvent NotePlaying;

    void Start () {
	}
	
	void Update () {
    }

    void PlayMidiNote() {
        NotePlaying = new MPTKEvent()
        {
            Command = MPTKCommand.PatchChange,
            Value = 75, // Flute = 73, Aoo = 75
            Channel = 0,
            Duration = 10,
            Velocity = 100,
        };
        midiStreamPlayer.MPTK_PlayEvent(NotePlaying);
        
        // The note is sent after the patch change on the same channel, so it plays with the newly
        // selected patch.
        NotePlaying = new MPTKEvent()
        {
            Command = MPTKCommand.NoteOn,
            Value = 60,
            Channel = 0,
            Duration = 1000,
            Velocity = 100
        };
        midiStreamPlayer.MPTK_PlayEvent(NotePlaying);
    }
}
