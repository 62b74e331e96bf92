/*
 * Lights a stone's emission while the player is close and, while close, answers every note event
 * with a second marimba note derived from the heard note by the selected mode. Nearness arrives
 * through SetPlayerNearObject. Update shows it on the material every frame, and NotePlayed reads
 * it when the event manager fires.
 */
using UnityEngine;

public class BuddyStone : MonoBehaviour, IPlayerDetector
{
    private bool isPlayerNear;
    public MeshRenderer stoneRenderer;
    private Material material;
    private NotePlayer notePlayer;

    public BuddyMode buddyMode;

    public enum BuddyMode {DiatonicThird, PerfectFifth, LowOctave }
    public void SetPlayerNearObject(bool isPlayerNear)
    {
        this.isPlayerNear = isPlayerNear;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Caches the first material so Update can switch its emission keyword on and off each
        // frame.
        material = stoneRenderer.materials[0];
        notePlayer = GameObject.FindGameObjectWithTag("NotePlayer").GetComponent<NotePlayer>();
        // Paired with the unregistration in OnDestroy so a destroyed stone no longer receives note
        // events.
        EventManager.Instance().RegisterForNoteEvent(NotePlayed);
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(NotePlayed);
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlayerNear)
        {
            material.EnableKeyword("_EMISSION");
        }
        else
        {
            material.DisableKeyword("_EMISSION");
        }
    }

    private void NotePlayed(NoteEvent.Note note)
    {
        if (isPlayerNear)
        {
            int octave = 0;
            int shift = 0;
            if (buddyMode.Equals(BuddyMode.PerfectFifth))
            {
                // Note values run 1 to 8 (C to C2), so adding 4 goes up a fifth; past 8 it goes a
                // fifth down instead, e.g. G (5) gives 9, so C (1).
                shift = (int) note + 4;
                if (shift > 8)
                {
                    shift = (int) note - 4;
                }
            }
            else if (buddyMode.Equals(BuddyMode.LowOctave))
            {
                // Plays the same note one octave lower, since NotePlayer shifts pitch by 12
                // semitones per octave.
                shift = (int) note;
                octave = -1;
            }
            else if (buddyMode.Equals(BuddyMode.DiatonicThird))
            {
                // Goes a third up within the eight notes, and past C2 wraps down and raises the
                // octave. For example, H (7) gives 9, so 7 - 5 = 2, which is D one octave up.
                shift = (int) note + 2;
                if (shift > 8)
                {
                    shift = (int) note - 5;
                    octave = 1;
                }
            }

            NoteEvent.Note noteToPlay = (NoteEvent.Note) shift;
            // Always a quarter beat at 100 beats per minute with marimba and velocity 100,
            // whatever the heard note's settings were.
            notePlayer.PlayNote(noteToPlay, octave, NoteEvent.Beat.Quarter, 100, NotePlayer.MidiInstrument.Marimba, 100);
        }
    }
}
