/*
 * A door that opens and shuts in time with a tempo. StartLoop converts beat counts to seconds.
 * Update then alternates closed and open phases, playing an animation and a note at each switch
 * and repeating closedNotes[1] on a shorter timer while closed. StopLoop halts the timers without
 * changing the door's state.
 */
using UnityEngine;

public class RhythmicDoor : MonoBehaviour
{
    public int openBeat;
    public int closeBeat;

    public NoteEvent.Note openNote;
    public NoteEvent.Note[] closedNotes;
    public Animator animator;

    private readonly string OPEN_ANIMATION = "RhythmicDoor_Open";
    private readonly string CLOSE_ANIMATION ="RhythmicDoor_Close";

    private bool isLooping;
    private float openTime;
    private float closeTime;


    private NotePlayer notePlayer;
    private int beatsPerMinute;
    private float closeBeatTimer;



    private float timePassed;

    private bool isOpen;
    private float beatTimer;

    public void StopLoop()
    {
        isLooping = false;
    }

    public void StartLoop(int beatsPerMinute)
    {

        this.beatsPerMinute = beatsPerMinute;

        // One beat lasts 60 / BPM seconds. Example at 120 BPM with openBeat 1 and closeBeat 4: the
        // door stays open 0.5 s and closed 1.5 s.
        openTime = (60.0f / beatsPerMinute) * openBeat;
        closeTime = (60.0f / beatsPerMinute) * (closeBeat - openBeat);


        // With two closedNotes, that example gives (4 − 2 − 1) × 0.5 = 0.5 s between repeats while
        // closed.
        closeBeatTimer = (60.0f / beatsPerMinute) * (closeBeat - closedNotes.Length - 1);


        isLooping = true;
        timePassed = 0f;
        beatTimer = 0f;

        // closeBeat / openBeat is integer division, so openBeat must be nonzero, and the quotient
        // is cast straight to a Beat value. closedNotes needs at least two entries.
        notePlayer.PlayNote(closedNotes[0], (NoteEvent.Beat)(closeBeat / openBeat), beatsPerMinute, NotePlayer.MidiInstrument.Marimba);
    }

    // Use this for initialization
    void Start()
    {
        notePlayer = GameObject.FindWithTag("NotePlayer").GetComponent<NotePlayer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isLooping)
        {
            timePassed += Time.deltaTime;
            beatTimer += Time.deltaTime;
            if (!isOpen)
            {
                if (timePassed >= closeTime)
                {
                    animator.Play(OPEN_ANIMATION);
                    notePlayer.PlayNote(openNote, (NoteEvent.Beat)(closeBeat / openBeat), beatsPerMinute, NotePlayer.MidiInstrument.Marimba);
                    isOpen = true;
                    timePassed = 0f;
                    beatTimer = 0f;
                } else if (beatTimer >= closeBeatTimer)
                {
                    notePlayer.PlayNote(closedNotes[1], (NoteEvent.Beat)(closeBeat / openBeat), beatsPerMinute, NotePlayer.MidiInstrument.Marimba);
                    beatTimer = 0f;
                }
            }
            else
            {
                if (timePassed >= openTime)
                {
                    animator.Play(CLOSE_ANIMATION);
                    notePlayer.PlayNote(closedNotes[0], (NoteEvent.Beat)(closeBeat / openBeat), beatsPerMinute, NotePlayer.MidiInstrument.Marimba);
                    isOpen = false;
                    timePassed = 0f;
                    beatTimer = 0f;
                }
            }
        }

    }
}
