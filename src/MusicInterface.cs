/*
 * Turns controller and number-key input into player notes. Each frame it follows the player on
 * screen, reads the number keys, then reads the controller in one of three layouts chosen by
 * selectedControllerMode. Every accepted note is first announced through
 * EventManager.TriggerNoteEvent, so listening stones hear it, and is then sounded as an endless
 * MIDI note on the shared NotePlayer. playableNotes gates every input, where index i stands for
 * note i + 1 (C to C2), and UnlockNewNote turns entries on in order. Stick angles come from
 * VectorAngle and are bucketed into eight or four panels.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static NoteEvent;

public class MusicInterface : MonoBehaviour
{
    public ControllerMode selectedControllerMode;
    public enum ControllerMode { OneStick, TwoStick, OnlyButtons };
    /// <summary>
    /// One flag per note, from C at index 0 to C2 at index 7. A false entry blocks that note on
    /// every input path.
    /// </summary>
    public bool[] playableNotes = new bool[8];
    private Animator animator;
    private bool isHidden = true;
    public Image[] notePanels;
    public const int NUMBER_OF_PANELS = 8;
    public const int NUMBER_OF_PANELS_QUARTER = 4;
    private float timePassed;
    private bool isShowing = false;
    private const float TIME_BETWEEN_NOTES = 0.5f;
    private GameObject player;
    public GameObject help;
    private NotePlayer notePlayer;
    public NotePlayer.MidiInstrument instrument;
    public int noteSustain = 1000;
    private const float MIN_AXIS_DISTANCE = 0.3f;
    private bool isNotePlaying = false;
    private bool isTriggerLeft;
    private bool isTriggerRight;
    private bool isDPadLeft;
    private bool isDPadDown;
    /// <summary>
    /// 0 means no note. Button mode compares it to decide which release stops the sound, and
    /// two-stick mode uses it to play a held direction only once.
    /// </summary>
    private Note lastPlayedNote = 0;
    /// <summary>
    /// The order matches playableNotes, so the key at position i is allowed only when entry i is
    /// set.
    /// </summary>
    private readonly KeyCode[] musicKeys = new KeyCode[]
    {
        KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4,
        KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8
    };



    // Start is called before the first frame update
    void Start()
    {
        help = GameObject.FindGameObjectWithTag("HelpPanel");
        animator = GetComponent<Animator>();
        player = GameObject.FindGameObjectWithTag("Player");
        notePlayer = GameObject.FindGameObjectWithTag("NotePlayer").GetComponent<NotePlayer>();
    }


    // Update is called once per frame
    void Update()
    {
        // Projects the player's world position to screen space and moves this interface there, so
        // the note ring stays on the player.
        if (player != null)
        {
            Vector2 screenPos = Camera.main.WorldToScreenPoint(player.transform.position);
            transform.position = screenPos;
            timePassed += Time.deltaTime;
        }

        // Number keys work in every controller mode and are read before the controller layout.
        CheckKeyboardInput();

        switch (selectedControllerMode)
        {
            case ControllerMode.OneStick:
                PlayNotesIn8BarsRingMenue();
                break;
            case ControllerMode.TwoStick:
                PlayNotesWith2Sticks();
                break;
            case ControllerMode.OnlyButtons:
                PlayNotesWithButtons();
                break;
            default: 
                PlayNotesIn8BarsRingMenue();
                break;
        }
    }
    
    /// <summary>
    /// unlocks a new note for the player note interface.
    /// </summary>
    public void UnlockNewNote()
    {
        // Unlocks the lowest locked note, so notes open in the order C, D, E and so on. Expects at
        // least one entry to still be false.
        var i = 0;
        while (playableNotes[i])
        {
            i++;
        }
        playableNotes[i] = true;
    }

    private void PlayNotesWithButtons()
    {
        Note note = 0;
        // With no note unlocked, no button input is read and no release is handled.
        if (playableNotes.Contains(true))
        {
            if (Input.GetKeyDown("joystick button 0") && playableNotes[4])
            {
                note = Note.G;
            }
            else if (Input.GetKeyDown("joystick button 1") && playableNotes[5])
            {
                note = Note.A;
            }
            else if (Input.GetAxis("DPad X") == -1 && !isDPadLeft && playableNotes[2])
            {
                note = Note.E;
                isDPadLeft = true;
            }
            else if (Input.GetAxis("DPad Y") == -1 && !isDPadDown && playableNotes[3])
            {
                note = Note.F;
                isDPadDown = true;
            }
            else if (Input.GetKeyDown("joystick button 4") && playableNotes[1])
            {
                note = Note.D;
            }
            else if (Input.GetKeyDown("joystick button 5") && playableNotes[6])
            {
                note = Note.H;
            }
            else if (Input.GetAxis("Left Trigger") < -0.3 && !isTriggerLeft && playableNotes[0])
            {
                note = Note.C;
                isTriggerLeft = true;
            }
            else if (Input.GetAxis("Right Trigger") > 0.3 && !isTriggerRight && playableNotes[7])
            {
                note = Note.C2;
                isTriggerRight = true;
            }

            if (note != 0)
            {
                lastPlayedNote = note;
            }
            
            // Release checks: an axis back past its threshold clears its flag. The sound stops
            // only if the last note came from that control, so releasing one control does not cut
            // a note started by another.
            if (Input.GetAxis("Left Trigger") > -0.3)
            {
                isTriggerLeft = false;
                if (lastPlayedNote == Note.C)
                {
                    notePlayer.StopEndlessNote();
                }
            }

            if (Input.GetAxis("Right Trigger") < 0.3)
            {
                isTriggerRight = false;
                if (lastPlayedNote == Note.C2)
                {
                    notePlayer.StopEndlessNote();
                }
            }

            if (Input.GetAxis("DPad X") == 0)
            {
                isDPadLeft = false;
                if (lastPlayedNote == Note.E)
                {
                    notePlayer.StopEndlessNote();
                }
            }

            if (Input.GetAxis("DPad Y") == 0)
            {
                isDPadDown = false;
                if (lastPlayedNote == Note.F)
                {
                    notePlayer.StopEndlessNote();
                }
            }

            // Button releases use GetKeyUp, so each is seen only in the frame it happens.
            if (Input.GetKeyUp("joystick button 0") && lastPlayedNote == Note.G)
            {
                notePlayer.StopEndlessNote();
            }
            else if (Input.GetKeyUp("joystick button 1") && lastPlayedNote == Note.A)
            {
                notePlayer.StopEndlessNote();
            }
            else if (Input.GetKeyUp("joystick button 4") && lastPlayedNote == Note.D)
            {
                notePlayer.StopEndlessNote();
            }
            else if (Input.GetKeyUp("joystick button 5") && lastPlayedNote == Note.H)
            {
                notePlayer.StopEndlessNote();
            }
            // The note starts after the release checks, and PlayPlayerNote stops the previous
            // endless note first, so every press replaces what was sounding.
            if (note != 0)
            {
                EventManager.Instance().TriggerNoteEvent(note);
                PlayPlayerNote(note, noteSustain);
                isNotePlaying = true;
            }
        }
    }

    private void PlayNotesWith2Sticks()
    {
        var vertical = Input.GetAxis("Vertical");
        var horizontal = Input.GetAxis("Horizontal");
        var verticalR = Input.GetAxis("Vertical Right");
        var horizontalR = Input.GetAxis("Horizontal Right");
        // Stick deflection is measured as distance from the centre. Below MIN_AXIS_DISTANCE (0.3),
        // a stick counts as at rest.
        var amplitude = Mathf.Sqrt(Mathf.Pow(vertical, 2) + Mathf.Pow(horizontal, 2));
        var amplitudeR = Mathf.Sqrt(Mathf.Pow(verticalR, 2) + Mathf.Pow(horizontalR, 2));
        if (amplitude > MIN_AXIS_DISTANCE || amplitudeR > MIN_AXIS_DISTANCE)
        {
            var degree = VectorAngle(vertical, horizontal);
            var degreeR = VectorAngle(verticalR, horizontalR);
            var panel = getMappedDirectionQuarter(degree);
            var panelR = getMappedDirectionQuarter(degreeR);
            // The left stick wins when both sticks are deflected. Its quarter gives indices 0 to 3
            // (C to F), and the right stick's gives indices 4 to 7 (G to C2). For example, right
            // quarter 2 checks index 6 and plays note 7, H.
            if (playableNotes[amplitude > MIN_AXIS_DISTANCE ? panel : panelR + 4])
            {
                Debug.Log($"{degree}panel number L:{panel}");
                Debug.Log($"{degreeR}panel number R:{panelR}");
                if (amplitude > MIN_AXIS_DISTANCE)
                {
                    PlayNoteFromStick(panel + 1);
                }
                else if (amplitudeR > MIN_AXIS_DISTANCE)
                {
                    PlayNoteFromStick(panelR + 5);
                }
            }
        }
        else
        {
            // With both sticks at rest the last note is forgotten, so pointing the same way again
            // replays it.
            lastPlayedNote = 0;
        }
    }

    private void PlayNoteFromStick(int panelNumber)
    {
        var note = (Note) panelNumber;
        // Without this check, holding a stick in one quarter would retrigger the note every frame;
        // only a change of direction plays.
        if (note != lastPlayedNote)
        {
            EventManager.Instance().TriggerNoteEvent(note);
            notePlayer.PlayEndlessNote(note, (int) instrument, noteSustain);
            lastPlayedNote = note;
        }
    }

    private void PlayNotesIn8BarsRingMenue()
    {
        var verticalR = Input.GetAxis("Vertical Right");
        var horizontalR = Input.GetAxis("Horizontal Right");
        // Colours are reset every frame, then only the hovered playable panel is turned blue.
        foreach (var panel in notePanels)
        {
            panel.color = Color.white;
        }
        var amplitude = Mathf.Sqrt(Mathf.Pow(verticalR, 2) + Mathf.Pow(horizontalR, 2));
        if (amplitude > MIN_AXIS_DISTANCE)
        {
            // isShowing and isHidden make the Show and Hide animations play once per change
            // instead of restarting every frame.
            if (!isShowing)
            {
                Show();
                isShowing = true;
                isHidden = false;
            }
            
            var degree = VectorAngle(verticalR, horizontalR);
            // Eight 45° panels, where panel p plays note p + 1. For example, 90° falls in panel 2
            // and plays E.
            var panel = getMappedDirection(degree);
            if (playableNotes[panel])
            {
                notePanels[panel].color = Color.blue;

                // A note needs the right stick on a playable panel and joystick button 5 pressed
                // in the same frame.
                if (Input.GetKeyDown("joystick button 5"))
                {
                    timePassed = 0f;
                    var note = (Note) (panel + 1);
                    EventManager.Instance().TriggerNoteEvent(note);
                    notePlayer.PlayEndlessNote(note, (int) instrument, noteSustain);
                }
            }
        }
        else if (!isHidden)
        {
            Hide();
            isHidden = true;
            isShowing = false;
        }
    }

    private void PlayPlayerNote(NoteEvent.Note note, int sustain)
    {
        // Stops the sounding endless note first so the new one replaces it.
        notePlayer.StopEndlessNote();
        notePlayer.PlayEndlessNote(note, (int) instrument, sustain);
    }


    private void Hide()
    {
        animator.Play("Hide");
    }

    private void Show()
    {
        animator.Play("Show");
    }

    private void CheckKeyboardInput()
    {
        var played = false;

        // Toggles the help panel's first child. In button mode the same button can also play A.
        if (Input.GetKeyDown("joystick button 1"))
        {
            if (help != null)
            {
                var help1 = help.transform.GetChild(0).gameObject;
                help1.SetActive(!help1.activeSelf);
            }
        }
        var i = 0;
        foreach (var key in musicKeys)
        {
            // i advances alongside the keys, so each key is checked against its own playableNotes
            // entry.
            if (Input.GetKeyDown(key) && playableNotes[i])
            {
                // Alpha1 to Alpha8 follow Alpha0, so their distance from it gives notes 1 to 8.
                var note = (Note) (key - KeyCode.Alpha0);
                if (currentlyPlayedNote == 0 || currentlyPlayedNote != note)
                {
                    EventManager.Instance().TriggerNoteEvent(note);
                    PlayPlayerNote(note, noteSustain);
                    timePassed = 0f;
                    played = true;
                }
            }

            i += 1;
        }
    }


    private NoteEvent.Note currentlyPlayedNote;
    private bool toneIsPlaying;


    /// <summary>
    /// Returns the direction of (x, y) in degrees, in [0, 360), measured from positive x toward
    /// positive y. Callers pass the vertical axis as x, so 0° lies along positive vertical and 90°
    /// along positive horizontal.
    /// </summary>
    public static float VectorAngle(float x, float y)
    {
        // skapa variabeln för vinkeln
        float degree;

        
        // kolla efter x=0 alltså är vectorn vertical
        if (x == 0)
        {
            // variabeln får 90 om y är över 0 alltså att vectorn pekar uppåt
            if (y > 0)
            {
                return 90;
            }

            // On the x = 0 line, negative y gives 270 and the centre (0, 0) gives 0.
            return y == 0 ? 0 : (360 - 90);
        }


        if (y == 0)
        {
            if (x >= 0)
            {
                return 0;
            }

            return 180;
        }

        // Atan alone covers only -90° to 90°, so the quadrant is fixed below from the signs. For
        // example, (-1, -1) gives 45 + 180 = 225, and (1, -1) gives -45 + 360 = 315.
        degree = Mathf.Atan(y / x) * 180 / Mathf.PI;

        if (x < 0 && y < 0)
        {
            degree = 360 - 180 + degree;
        }
        else if (x < 0)
        {
            degree = 180 + degree;
        }
        else if (y < 0)
        {
            degree = 270 + (90 + degree);
        }

        return degree;
    }



    
    private int getMappedDirection(float degree)
    {
        
        var gradeMatch = 22.5f;

        // Panel 0 is centred on 0° and spans from 337.5° up to 22.5°, wrapping across 0.
        if (degree >= 360 - gradeMatch || degree < gradeMatch)
        {
            return 0;
        }

        var mappedDirection = 1;
        
        
        // After this shift, each further 45° steps one panel, and a value exactly on a boundary
        // stays in the lower panel. For example, 67.5° becomes 45, which is not over 45, so panel
        // 1; 90° becomes 67.5, then 22.5, so panel 2. Results run from 0 to 7.
        degree = degree - gradeMatch;
        
               
        while (degree > 45)
        {
            degree -= 45;
            mappedDirection++;
        }

        return mappedDirection;
        
    }
    
    private int getMappedDirectionQuarter(float degree)
    {
        var gradeMatch = 45f;
        // Same scheme with four 90° quarters: 315° to 45° is quarter 0. For example, 180° becomes
        // 135, then 45, so quarter 2. Results run from 0 to 3.
        if (degree >= 360 - gradeMatch || degree < gradeMatch)
        {
            return 0;
        }

        var mappedDirection = 1;
        
        
        degree = degree - gradeMatch;
        
        while (degree > 90)
        {
            degree -= 90;
            mappedDirection++;
        }

        return mappedDirection;
    }
}
