/*
 * An ear-training door. When the player comes near, the solution melody plays while note input is
 * locked, and each later note event then fills the next slot of playedNotes and its text display.
 * Once as many notes as the solution holds have been played, they are compared in order. A full
 * match fires the animator's OpenDoor trigger and freezes the door, while a mismatch clears the
 * slots and replays the melody after one second. Leaving the area clears the slots at once.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class MusicHearingDoor : MonoBehaviour, IPlayerDetector
{


    /// <summary>
    /// Needs at least as many entries as solutionNotes, since the display writes one text per
    /// played slot.
    /// </summary>
    public TextMeshPro[] texts;

    public NoteEvent.Note[] solutionNotes;

    public Animator animator;

    private NoteEvent.Note[] playedNotes;

    private int lastNoteIndex;
    private NotePlayer notePlayer;

    public NotePlayer.MidiInstrument instrument;
    private bool isSolved;

    public ConnectionLine glowingLine;
    private bool isPlayerNear;
    private float timeSinceLastNotePlayed;

    private bool lockNoteInput;

    [Range(1,127)]
    public int velocity = 100;

    public float timeBetweenNotes = 1f;

    [Range(-3,2)]
    public int octave;
    void Start()
    {
        notePlayer = GameObject.FindWithTag("NotePlayer").GetComponent<NotePlayer>();
        playedNotes = new NoteEvent.Note[solutionNotes.Length];
        EventManager.Instance().RegisterForNoteEvent(OnNoteEvent);
        timeSinceLastNotePlayed = 0f;
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnNoteEvent);
    }
    
    private void OnNoteEvent(NoteEvent.Note note)
    {
        if (isSolved)
        {
            return;
        } else
        {
            if (isPlayerNear && !lockNoteInput)
            {
                timeSinceLastNotePlayed = 0f;
                // Example with three solution notes: the third note lands in slot 2, lastNoteIndex
                // becomes 3 and the check below runs.
                playedNotes[lastNoteIndex] = note;
                lastNoteIndex++;

                RefreshNoteDisplay();

                if (lastNoteIndex >= solutionNotes.Length)
                {
                    lastNoteIndex = 0;
                    if (CheckSolution())
                    {
                        OpenDoor();
                        return;
                    } else
                    {
                        // Both coroutines wait one second, but PlayNoteSequence locks input before
                        // its wait, so no note can land in the slots before they are cleared and
                        // the melody has replayed.
                        StartCoroutine(ResetPlayedNotes(1f));
                        StartCoroutine(PlayNoteSequence(1f));
                    }
                }
            }
        }
    }
    private void OpenDoor()
    {
        animator.SetTrigger("OpenDoor");
        print("I will open the door!");
    } 

    /// <summary>
    /// Compares slot by slot against solutionNotes and stops at the first difference. Only a full
    /// match marks the door solved, which makes later note and proximity events return early.
    /// </summary>
    private bool CheckSolution()
    {
        int i = 0;
        foreach (NoteEvent.Note n in playedNotes)
        {
            if (n != solutionNotes[i])
            {
                return false;
            }
            i++;
        }
        isSolved = true;
        return true;
    }

    private void Update()
    {
        timeSinceLastNotePlayed += Time.deltaTime;
    }

    public void SetPlayerNearObject(bool isPlayerNear)
    {

        if (isSolved)
        {
            return;
        }

        this.isPlayerNear = isPlayerNear;
        glowingLine.SetActive(isPlayerNear);

        if (isPlayerNear)
        {
            // Each approach replays the melody, with input locked until it ends.
            StartCoroutine(PlayNoteSequence(0f));
        } else
        {
            StartCoroutine(ResetPlayedNotes(0f));
        }
    }

    private IEnumerator ResetPlayedNotes(float initialWaitTime)
    {
        yield return new WaitForSeconds(initialWaitTime);
        for (int i = 0; i < playedNotes.Length; i++)
        {
            // Zero is treated as empty, and the display shows it as a blank.
            playedNotes[i] = 0;
        }
        lastNoteIndex = 0;

        RefreshNoteDisplay();
    }

    private void RefreshNoteDisplay()
    {
        int i = 0;
        foreach (NoteEvent.Note n in playedNotes)
        {
            // An empty slot shows no text.
            if (n == 0)
            {
                texts[i].text = "";
            }
            else
            {
                texts[i].text = n.ToString();
            }
            i++;
        }
    }

    private IEnumerator PlayNoteSequence(float initialWaitTime)
    {
        lockNoteInput = true;

        int index = 0;

        yield return new WaitForSeconds(initialWaitTime);

        foreach (NoteEvent.Note n in solutionNotes)
        {
            // Played as a half beat at a fixed 120 BPM, whatever the door's other settings.
            notePlayer.PlayNote(n, octave, NoteEvent.Beat.Half, 120f, instrument, velocity);
            index++;
            // Waits timeBetweenNotes only between notes, so input unlocks as soon as the final
            // note has been started.
            if (index < solutionNotes.Length)
            {
                yield return new WaitForSeconds(timeBetweenNotes);
            }
        }

        lockNoteInput = false;
    }
}
