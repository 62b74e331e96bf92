/*
 * A puzzle stone that stores one note, shows it as text and plays it on request. While the player
 * is near and the stone is not locked, every note event from EventManager overwrites its note and
 * spawns floating text. Nearness also toggles its ConnectionLine. PlayNote announces the stone's
 * id and note through a stone note event, which NotePlatform listens for, then sounds the note on
 * the shared NotePlayer unless it is a rest.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class MusicStone : MonoBehaviour, IPlayerDetector
{
    public NotePlayer.MidiInstrument instrument;
    private string STONE_ID = "";
    public int stone_id;
    public int puzzle_id;
    public NoteEvent.Beat beat;
    protected NoteEvent.Note note;
    public GameObject textObj;
    public Renderer renderer;
    protected TextMeshPro text;
    protected bool isLocked = false;
    private Color stdColor;
    private Color highlightColor = new Color(0.05490196f, 0.1726022f, 0.3411765f);
    private Material material;
    private AudioSource audioSource;
    private NotePlayer notePlayer;
    [Range(0.0f, 1.0f)] public float velocity = 1.0f;
    private bool isPlayerNear;

    public int octave = 1;
    
    public bool isBeatDotted = false;
    
    
    protected ConnectionLine connectionLine;
    protected MusicDecorator musicDecorator;
    protected void Start()
    {
        // The id has the form puzzle_stone, so puzzle 2, stone 5 gives "2_5". NotePlatform builds
        // the same string to match events.
        STONE_ID = puzzle_id + "_" + stone_id;
        EventManager.Instance().RegisterForNoteEvent(OnNoteEvent);

        text = textObj.GetComponent<TextMeshPro>();
        // renderer.material gives this renderer its own material instance, so emission changes
        // tint only this stone.
        material = renderer.material;
        material.SetColor("_EmissionColor", stdColor);
        audioSource = GetComponent<AudioSource>();
        notePlayer = GameObject.FindGameObjectWithTag("NotePlayer").GetComponent<NotePlayer>();
        connectionLine = GetComponent<ConnectionLine>();
        musicDecorator = GetComponent<MusicDecorator>();
    }

    public NoteEvent.Note PlayNote(int beatsPerMinute)
    {
        // The event fires even for a rest, so listeners hear every stone in turn; only the sound
        // and decoration are skipped.
        EventManager.Instance().TriggerStoneNoteEvent(STONE_ID, note);
        if (note != NoteEvent.Note.Rest)
        {
            // Octave, beat and instrument come from this stone's fields, and velocity is passed as
            // 100.
            notePlayer.PlayNote(note, octave, beat, beatsPerMinute, instrument, 100);
            if (musicDecorator != null)
            {
                musicDecorator.DecorateNote(note, beat, beatsPerMinute);
            }
        }
            
        return note;
    }
    
    private void OnNoteEvent(NoteEvent.Note note)
    {
        // setLock freezes the note against the player's notes.
        if (isPlayerNear && !isLocked)
        {
            this.note = note;
            text.text = note.ToString();
            // The floating text appears one unit above the stone.
            FloatingTextController.Instance().CreateFloatingText(note.ToString(), new Vector3(this.transform.position.x, this.transform.position.y + 1, this.transform.position.z));
        }

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void HightlighStone(float seconds)
    {
        // Emission switches to highlightColor and returns to stdColor after the given number of
        // seconds.
        StartCoroutine(Highlight(seconds));
    }

    private IEnumerator Highlight(float seconds)
    {
        material.SetColor("_EmissionColor", highlightColor);
        yield return new WaitForSeconds(seconds);
        material.SetColor("_EmissionColor", stdColor);
    }
    
    public void highlightStone()
    {
        connectionLine.SetActive(true);
    }

    public void deHighlightStone()
    {
        connectionLine.SetActive(false);
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnNoteEvent);
    }

    public void SetPlayerNearObject(bool isPlayerNear)
    {
        this.isPlayerNear = isPlayerNear;
        if (isPlayerNear)
        {
            highlightStone();
        }
        else
        {
            deHighlightStone();
        }
    }
    public void setLock(bool isLocked)
    {
        this.isLocked = isLocked;
    }

    public void ResetNote()
    {
        // Clears the note to a rest, so a later PlayNote announces the stone but does not sound
        // it.
        note = NoteEvent.Note.Rest;
        text.text = "";
    }
}
