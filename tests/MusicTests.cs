/*
 * Drives the flute input through its three controller modes and checks which notes reach the
 * note-event listeners and the MIDI player. It also covers the angle and panel mappings, the note
 * player's pitch and duration arithmetic, the sprites that show a played note, and the
 * floating-text UI objects. Most tests start from Flute, which wires a music interface to a MIDI
 * player and records every raised note in heard, so heard and NotesOn(midi) can be compared for
 * the same presses. Each input change is followed by Frames or Run before its effect is asserted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MidiPlayerTK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NoteEvent;

public class MusicTests : World
{
    /// <summary>
    /// Every note raised through the note event while a test runs, in raising order, filled by the
    /// listener that Flute registers.
    /// </summary>
    private readonly List<Note> heard = new List<Note>();

    private MidiStreamPlayer midi;
    private MusicInterface musicInterface;

    /// <summary>
    /// Notes are unlocked one at a time, so unlocked = 3 leaves only C, D and E playable, and the
    /// default of 8 reaches H and C2. The listener is registered before the frame runs, so the
    /// first press is already recorded.
    /// </summary>
    private void Flute(MusicInterface.ControllerMode mode, int unlocked = 8)
    {
        midi = Level.NotePlayer();
        musicInterface = Level.MusicInterface();
        musicInterface.selectedControllerMode = mode;
        musicInterface.instrument = NotePlayer.MidiInstrument.Esthers_Panflute;
        for (int i = 0; i < unlocked; i++)
        {
            musicInterface.UnlockNewNote();
        }
        Events.RegisterForNoteEvent(heard.Add);
        Frames(1);
    }

    [Fact]
    public void KeysPlayTheUnlockedNotesToEveryListenerAndTheMidiPlayer()
    {
        GameObject helpText = Level.Child(Make("Help", "HelpPanel"), "Text");
        Flute(MusicInterface.ControllerMode.OneStick, 3);
        // With three notes unlocked, Alpha3 plays the third one, E, which is heard once and sounds
        // on the panflute as MIDI 76.
        Press(KeyCode.Alpha3);
        Assert.Equal(new[] { Note.E }, heard);
        Assert.Equal(new[] { 76 }, NotesOn(midi));
        Assert.Equal(127, midi.playedEvents[midi.playedEvents.Count - 2].Value);
        // Alpha4 asks for the fourth note, which is still locked, so nothing new is heard.
        Press(KeyCode.Alpha4);
        Assert.Single(heard);

        // A fourth unlock makes the same key sound F.
        musicInterface.UnlockNewNote();
        Press(KeyCode.Alpha4);
        Assert.Equal(Note.F, heard.Last());
        // Button 1 toggles the help text, hiding it first and then showing it again.
        PressKey("joystick button 1");
        Assert.False(helpText.activeSelf);
        PressKey("joystick button 1");
        Assert.True(helpText.activeSelf);
    }

    [Fact]
    public void ButtonsModePlaysOnPressAndStopsOnReleaseOfThatControl()
    {
        Flute(MusicInterface.ControllerMode.OnlyButtons);
        // In this mode button 0 holds G (MIDI 79) and the left trigger pulled to -1 holds C (72),
        // and both sound until their own control is released.
        Input.SetKey("joystick button 0", true);
        Frames(1);
        Assert.Equal(new[] { Note.G }, heard);
        Input.SetAxis("Left Trigger", -1f);
        Frames(1);
        Assert.Equal(Note.C, heard.Last());
        // Releasing one control stops only its own note: 79 first, then 72 when the trigger
        // returns to 0.
        Input.SetKey("joystick button 0", false);
        Frames(1);
        Assert.Equal(79, midi.stoppedEvents.Single().Value);
        Input.SetAxis("Left Trigger", 0f);
        Frames(1);
        Assert.Equal(72, midi.stoppedEvents.Last().Value);
        // Holding the D-pad for three frames adds E just once, so a held control does not repeat
        // its note.
        Input.SetAxis("DPad X", -1f);
        Frames(3);
        Assert.Equal(new[] { Note.G, Note.C, Note.E }, heard);
    }

    [Fact]
    public void TwoStickModePlaysLowNotesLeftHighNotesRightOncePerPush()
    {
        Flute(MusicInterface.ControllerMode.TwoStick, 3);
        // C, D, E, then F on the left stick and H on the right, both locked.
        foreach (var (axis, value) in new[] { ("Vertical", 1f), ("Horizontal", 1f), ("Vertical", -1f), ("Horizontal", -1f), ("Vertical Right", -1f) })
        {
            // Each push lasts one frame and is then released for one frame, so every direction
            // counts as a fresh push.
            Input.SetAxis(axis, value);
            Frames(1);
            Input.SetAxis(axis, 0f);
            Frames(1);
        }
        // Five more unlocks bring the total to eight, enough for C2 and H on the right stick.
        for (int i = 0; i < 5; i++)
        {
            musicInterface.UnlockNewNote();
        }

        // Holding Horizontal for three frames still gives a single D. The right stick then plays
        // C2 (84) when pushed left and H (83) when pushed down, and H stayed silent in the first
        // pass.
        Input.SetAxis("Horizontal", 1f);
        Frames(3);
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Horizontal Right", -1f);
        Frames(1);
        Input.SetAxis("Horizontal Right", 0f);
        Frames(1);
        Input.SetAxis("Vertical Right", -1f);
        Frames(1);
        // The locked pushes of the first pass leave no trace: heard holds C, D and E from that
        // pass, followed by D, C2 and H.
        Assert.Equal(new[] { Note.C, Note.D, Note.E, Note.D, Note.C2, Note.H }, heard);
        Assert.Equal(new[] { 72, 74, 76, 74, 84, 83 }, NotesOn(midi));
    }

    [Fact]
    public void OneStickModeShowsTheRingHighlightsThePanelAndPlaysOnButton5()
    {
        Flute(MusicInterface.ControllerMode.OneStick);
        Animator ring = musicInterface.GetComponent<Animator>();
        // Pushing the right stick only shows the ring and lights panel 2 blue while panel 0 stays
        // white. No note sounds until button 5 plays the highlighted panel's note, E.
        Input.SetAxis("Horizontal Right", 1f);
        Frames(1);
        Assert.Equal("Show", ring.state);
        Assert.Equal(Color.blue, musicInterface.notePanels[2].color);
        Assert.Equal(Color.white, musicInterface.notePanels[0].color);
        Assert.Empty(heard);
        PressKey("joystick button 5");
        Assert.Equal(new[] { Note.E }, heard);
        Input.SetAxis("Horizontal Right", 0f);
        Frames(1);
        Assert.Equal("Hide", ring.state);
    }

    [Theory]
    [InlineData(0f, 0f, 0f)]
    [InlineData(0f, 1f, 90f)]
    [InlineData(0f, -1f, 270f)]
    [InlineData(-1f, 0f, 180f)]
    [InlineData(1f, 1f, 45f)]
    [InlineData(-1f, 1f, 135f)]
    [InlineData(-1f, -1f, 225f)]
    [InlineData(1f, -1f, 315f)]
    public void VectorAngleCountsFromXTowardsY(float x, float y, float degree)
    {
        // Angles run counterclockwise from +x and negative results are wrapped into 0 to 360, so
        // (1, -1) gives 315 rather than -45, and the zero vector gives 0.
        Assert.Equal(degree, MusicInterface.VectorAngle(x, y), 3);
    }

    [Theory]
    [InlineData("getMappedDirection", 350f, 0)]
    [InlineData("getMappedDirection", 30f, 1)]
    [InlineData("getMappedDirection", 100f, 2)]
    [InlineData("getMappedDirection", 337f, 7)]
    [InlineData("getMappedDirectionQuarter", 44f, 0)]
    [InlineData("getMappedDirectionQuarter", 100f, 1)]
    [InlineData("getMappedDirectionQuarter", 300f, 3)]
    public void PanelsAreCenteredOnTheirDirections(string mapping, float degree, int panel)
    {
        // The mappings are private instance methods, so they are reached by reflection on a fresh
        // MusicInterface. The rows fit eight 45-degree panels centred on multiples of 45: panel 7
        // spans 292.5 to 337.5, so 337 is in panel 7 and 350 falls into panel 0. The quarter
        // version puts 44 in panel 0 and 300 in panel 3.
        MethodInfo method = typeof(MusicInterface).GetMethod(mapping, BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(panel, method.Invoke(Make<MusicInterface>(), new object[] { degree }));
    }

    [Fact]
    public void NotePlayerSoundsPitchAndDurationFromNoteOctaveBeatAndTempo()
    {
        midi = Level.NotePlayer();
        NotePlayer notePlayer = midi.GetComponent<NotePlayer>();
        Frames(1);
        // After the first frame the only event is a bank-select controller. Each PlayNote below
        // then adds a patch change followed by its note, so the notes land at indices 2, 4 and 6.
        Assert.Equal(MPTKController.BankSelect, midi.playedEvents.Single().Controller);

        notePlayer.PlayNote(Note.C, 0, Beat.Quarter, 120f, NotePlayer.MidiInstrument.Marimba, 90);
        MPTKEvent patch = midi.playedEvents[1], note = midi.playedEvents[2];
        Assert.Equal((MPTKCommand.PatchChange, 9), (patch.Command, patch.Value));
        // Octave 0 puts C at 60, and a quarter beat at 120 bpm lasts 60000 / 120 = 500 ms. The
        // velocity passes through as 90.
        Assert.Equal((60, 500L, 90), (note.Value, note.Duration, note.Velocity));
        notePlayer.PlayNote(Note.H, -1, Beat.Eigth, 100f, NotePlayer.MidiInstrument.Celeste, 100);
        // H sits 11 above C, at 71, and octave -1 lowers it to 59. An eighth at 100 bpm lasts 600
        // / 2 = 300 ms.
        Assert.Equal((59 - 12 + 12, 300L), (midi.playedEvents[4].Value, midi.playedEvents[4].Duration));
        notePlayer.PlayNote(Note.A, Beat.Half, 100f, NotePlayer.MidiInstrument.Celeste);
        // Without an octave argument, A lands an octave up at 81. A half beat at 100 bpm lasts 2 ×
        // 600 = 1200 ms.
        Assert.Equal((81, 1200L), (midi.playedEvents[6].Value, midi.playedEvents[6].Duration));

        // The endless E (76) is stopped once, and the second StopEndlessNote adds no further stop
        // event.
        notePlayer.PlayEndlessNote(Note.E, 127, 1000);
        notePlayer.StopEndlessNote();
        notePlayer.StopEndlessNote();
        Assert.Equal(76, midi.stoppedEvents.Single().Value);
    }

    [Fact]
    public void NoteSpritesShowThePlayedNoteAndTheSmallOneReturnsToZero()
    {
        // Nine sprites indexed by note: E shows sprites[3], and index 0 is the small display's
        // resting sprite.
        Sprite[] sprites = Enumerable.Range(0, 9).Select(i => new Sprite()).ToArray();
        MusicUIController big = Make<MusicUIController>();
        big.controllerSprites = sprites;
        big.musicUISprite = Make<Image>();
        MusicUISmall small = Make<MusicUISmall>();
        small.controllerSprites = sprites;
        small.musicUISmall = Make<Image>();
        Frames(1);
        Events.TriggerNoteEvent(Note.E);
        // The small display holds the note for about one second: it still shows E at 0.98 s and is
        // back to sprites[0] by 1.02 s, while the big display keeps the last note.
        Run(0.98f);
        Assert.Same(sprites[3], big.musicUISprite.sprite);
        Assert.Same(sprites[3], small.musicUISmall.sprite);
        Run(0.04f);
        Assert.Same(sprites[0], small.musicUISmall.sprite);
        Assert.Same(sprites[3], big.musicUISprite.sprite);

        // Once both displays are destroyed, a G event changes neither sprite.
        Object.Destroy(big.gameObject);
        Object.Destroy(small.gameObject);
        Frames(1);
        Events.TriggerNoteEvent(Note.G);
        Assert.Same(sprites[3], big.musicUISprite.sprite);
        Assert.Same(sprites[0], small.musicUISmall.sprite);
    }

    [Fact]
    public void TextsAppearUnderTheCanvasFollowTheirPointAndGo()
    {
        Screen();
        // Screen provides the Canvas that CreateFloatingText parents its text to.
        Transform canvas = GameObject.Find("Canvas").transform;
        FloatingTextController texts = FloatingTextController.Instance();
        Vector3 point = new Vector3(1f, 2f, 3f);
        texts.CreateFloatingText("C", point);
        FloatingText floating = Object.FindObjectOfType<FloatingText>();
        Assert.Same(canvas, floating.transform.parent);
        Assert.Equal("C", floating.GetComponent<Text>().text);

        // A text message starts in the FloatText state, and FadeOut switches its animator to
        // FadeAnimation.
        IntervalTextMessage message = texts.CreateTextMessage("E", point);
        Assert.Equal(("E", "FloatText"), (message.GetComponent<Text>().text, message.animator.state));
        message.FadeOut();
        Assert.Equal("FadeAnimation", message.animator.state);

        SheetDisplay sheet = texts.CreateSheetDisplay(point);
        // C as the first note is placed at (-100, 0), and E as the second note sits 50 higher with
        // the label E. The first bar fills to 0.4.
        sheet.DisplayFirstNote(Note.C);
        sheet.DisplaySecondNote(Note.E);
        Assert.Equal((-100f, 0f), (sheet.firstNote.GetComponent<RectTransform>().anchoredPosition.x, sheet.firstNote.GetComponent<RectTransform>().anchoredPosition.y));
        Assert.Equal(50f, sheet.secondNote.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal("E", sheet.secondNote.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(0.4f, sheet.sheetBars[0].fillAmount);

        Transform mover = Make("Mover").transform;
        // The interval ring for D to F starts at interval_position[1] and fills its arrow to 0.25.
        // It follows the mover to x 5, while the floating text stays at its own point, x 1.
        texts.CreateIntervalDisplay(Note.D, Note.F, mover);
        GraphicInterval ring = Object.FindObjectOfType<GraphicInterval>();
        Assert.Equal(0.25f, ring.arrowStick.GetComponent<Image>().fillAmount);
        Assert.Equal(ring.interval_position[1].transform.position, ring.startPoint.transform.position);
        mover.position = new Vector3(5f, 0f, 0f);
        Frames(1);
        Assert.Equal(5f, ring.transform.position.x);
        Assert.Equal(1f, floating.transform.position.x);

        // The lifetimes differ: the floating text lasts about a second, the message goes between
        // 1.1 and 2.1 s, and the ring goes between 2.1 and 3.1 s. Here == null is Unity's check
        // for destroyed objects.
        Run(0.9f);
        Assert.True(floating != null);
        Run(0.2f);
        Assert.True(floating == null && message != null);
        Run(1f);
        Assert.True(message == null && ring != null);
        Run(1f);
        Assert.True(ring == null);
    }
}
