/*
 * Abstract base for puzzle objects driven by pairs of notes. Note events from the EventManager go
 * to the attached PlayerInteractionComponent, which may call AddNoteToStack. The first note of a
 * pair is held and shown, and the second yields an interval that subclasses turn into movement
 * through TriggerMusicEvent. Subclasses supply DoReset to return to their start and maintain
 * isMoving, isReseting and outOfRangeMovement, which callers read to wait for motion to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class MusicObject : MonoBehaviour, IPlayerDetector
{
    public IntervalTextMessage[] intervalText = new IntervalTextMessage[2];

    /// <summary>
    /// Holds at most one note: the first of a pair, waiting for its partner.
    /// </summary>
    public Stack<NoteEvent.Note> noteStack;
    private SheetDisplay sheetDisplay;
    private bool isPlayerNearObject;
    protected float timePassed;
    protected bool isMoving;
    protected AudioSource objectAudioSource;
    protected bool isSolved;
    protected bool isReseting;
    protected bool outOfRangeMovement;
    protected bool allowOutOfRangeMovement = true;

    protected Material material;
    protected Color stdColor;
    private Color highlightColor = new Color(0.05490196f, 0.17260219f, 0.34117648f, 1);

    public Renderer renderer;

    public PlayerInteractionComponent playerInteractionComponent;
    

    public MusicObject()
    {
        // Created at construction so the stack exists even before Start runs.
        noteStack = new Stack<NoteEvent.Note>();
    }


    public void Start()
    {
        EventManager.Instance().RegisterForNoteEvent(OnPlayerNoteEvent);
        objectAudioSource = gameObject.GetComponent<AudioSource>();
        material = renderer.material;

        // Black emission is the unhighlighted state that DeHighlightObject restores.
        stdColor = new Color(0.0f, 0.0f, 0.0f);
    }

    protected abstract IEnumerator DoReset();

    protected abstract void TriggerMusicEvent(int interval);

    public void SetOutOfRangeMovement(bool outOfRange)
    {
        outOfRangeMovement = outOfRange;
    }

    public bool IsReseting()
    {
        return isReseting;
    }

    public void HighlightObject()
    {
        material.SetColor("_EmissionColor", highlightColor);
    }

    public IEnumerator DeHighlightObject(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        material.SetColor("_EmissionColor", stdColor);
    }

    public void DeHighlightObject()
    {
        material.SetColor("_EmissionColor", stdColor);
    }

    public bool IsSolved()
    {
        return isSolved;
    }

    public bool IsPlayerNearObject()
    {
        return isPlayerNearObject;
    }

    public void SetPlayerNearObject(bool isPlayerNear)
    {
        isPlayerNearObject = isPlayerNear;
        if (playerInteractionComponent != null)
        {
            playerInteractionComponent.SetPlayerNearObject(isPlayerNear);
        }
    }

    public void SetHighlightColor(float r, float g, float b)
    {
        highlightColor = new Color(r, g, b);
    }

    public void markAsSolved()
    {
        isSolved = true;
    }

    protected void Update()
    {
        timePassed += Time.deltaTime;
    }

    public void triggerNote(NoteEvent.Note note)
    {
        AddNoteToStack(note);
    }

    public void DisplayNote(NoteEvent.Note note)
    {
        CreateNoteDisplay(note, 0.25f).FadeOut();
    }

    public void AddNoteToStack(NoteEvent.Note note)
    {
        // First note of a pair: it is stored, shown slightly to the left of the object, and the
        // object lights up.
        if (noteStack.Count == 0)
        {
            noteStack.Push(note);
            intervalText[0] = CreateNoteDisplay(note, -0.25f);
            HighlightObject();
        }
        else
        {
            NoteEvent.Note prevNote = noteStack.Pop();
            int noteDistance = NoteEvent.getInterval(prevNote, note);

            Debug.Log("Interval: " + noteDistance);

            // The pair is consumed and the stack emptied, so the next note starts a new pair.
            noteStack.Clear();
            // A zero interval moves nothing, but the note displays still fade and the highlight
            // still drops.
            if (noteDistance != 0)
            {
                TriggerMusicEvent(noteDistance);
            }

            intervalText[1] = CreateNoteDisplay(note, 0.25f);
            intervalText[0].FadeOut();
            intervalText[1].FadeOut();

            StartCoroutine(DeHighlightObject(0.5f));


            if (GameControlls.SHOW_NUMERIC_INTERVAL_DISPLAY)
            {
                // Only the floating number changes: an interval of -1 is shown as 1, while the
                // value already passed to TriggerMusicEvent kept its sign.
                if (noteDistance == -1)
                {
                    noteDistance = 1;
                }

                FloatingTextController.Instance().CreateFloatingText(noteDistance.ToString(), new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z));
            }
        }
        timePassed = 0f;
    }

    public IntervalTextMessage CreateNoteDisplay(NoteEvent.Note note, float x)
    {
        // The label's height follows the note's integer value as 2 + value × 0.4, so a note whose
        // value is 5 floats at y = 4.0. The same x offset shifts both x and z.
        return FloatingTextController.Instance().CreateTextMessage(note.ToString(), new Vector3(transform.position.x + x, 2.0f + ((int)note) * 0.4f, transform.position.z + x));
    }

    private SheetDisplay CreateSheetDisplay(float x)
    {
        return FloatingTextController.Instance().CreateSheetDisplay(new Vector3(transform.position.x + x, 2.0f, transform.position.z + x));
    }

    public virtual void reset()
    {
        // A reset already in progress is not restarted, and clearing the stack drops any
        // half-entered pair.
        if (isReseting)
        {
            return;
        }

        noteStack.Clear();
        if (intervalText[0] != null)
        {
            intervalText[0].FadeOut();
        }
        StartCoroutine(DoReset());
    }

    private void OnPlayerNoteEvent(NoteEvent.Note note)
    {
        if (playerInteractionComponent != null)
        {
            playerInteractionComponent.OnPlayerNoteEvent(note);
        }
    }

    private IEnumerator PlaySolutionNote(NoteEvent.Note solutionNote)
    {
        yield return new WaitForSeconds(1.0f);
        FloatingTextController.Instance().CreateFloatingText(solutionNote.ToString(), new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z));
        objectAudioSource.clip = GameObject.FindGameObjectsWithTag("NotePlayer")[0].GetComponent<NotePlayer>().MUSICSTONE_NOTE_LIST[solutionNote][0];
        objectAudioSource.Play();
    }

    void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnPlayerNoteEvent);
    }


    /// <summary>
    /// Lets a caller defer a reset until the current motion has ended.
    /// </summary>
    public IEnumerator waitAndReset()
    {
        yield return new WaitUntil(() => !isMoving);
        reset();
    }

    public bool GetIsMoving()
    {
        return isMoving;
    }

    protected void TriggerOutOfRangeEvent()
    {
        // Runs DoReset directly, without the isReseting guard or the stack clearing that reset
        // applies.
        StartCoroutine(DoReset());
    }

    public void SetAllowOutOfRangeMovement(bool outOfRangeMovement)
    {
        this.allowOutOfRangeMovement = outOfRangeMovement;
    }
}
