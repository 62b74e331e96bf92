/*
 * Exercises the single puzzle pieces that react to played notes: platforms and rotators driven by
 * a two-note interval, direct manipulation near an object, lines and note platforms keyed by stone
 * IDs, the hearing and rhythmic doors, buddy stones, tutorial lights, the outline highlighter and
 * the arrow builder. Interval feeds two notes straight into a music object. Pieces that respond
 * only while the player is near are reached through a NearObjectTrigger that is sent enter and
 * exit messages.
 */
using System.Linq;
using cakeslice;
using MidiPlayerTK;
using TMPro;
using UnityEngine;
using Xunit;
using static NoteEvent;

public class PuzzlePartsTests : World
{
    private MidiStreamPlayer midi;

    /// <summary>
    /// As the platform tests show, the move is counted in scale steps between the two notes: C to E
    /// is two steps up and E to D is one step down.
    /// </summary>
    private static void Interval(MusicObject musicObject, Note first, Note second)
    {
        musicObject.triggerNote(first);
        musicObject.triggerNote(second);
    }

    /// <summary>
    /// Builds a platform that travels from bottomRange to topRange steps of 1.5 units and is solved
    /// by an interval of -1, with a blocker to watch.
    /// </summary>
    private static MusicPlatform Platform(int bottomRange, int topRange)
    {
        Screen();
        MusicPlatform platform = Level.MusicObject<MusicPlatform>("Platform", Vector3.zero);
        platform.bottomRange = bottomRange;
        platform.topRange = topRange;
        platform.solutionInterval = -1;
        platform.blockingCollider = Make("Blocker");
        Frames(1);
        return platform;
    }

    [Fact]
    public void PlatformMovesByTheIntervalAndOnlyTheSolutionClearsItsBlocker()
    {
        // E to D is one step down, to -1.5, and equals the solution -1, so the blocker goes off. C
        // to E then climbs two steps to 1.5 and, since it is not the solution, turns the blocker
        // on again.
        MusicPlatform platform = Platform(-1, 2);
        Interval(platform, Note.E, Note.D);
        Run(1.1f);
        Assert.Equal(-1.5f, platform.transform.position.y, 3);
        Assert.False(platform.blockingCollider.activeSelf);
        Interval(platform, Note.C, Note.E);
        Run(2.1f);
        Assert.Equal(1.5f, platform.transform.position.y, 3);
        Assert.True(platform.blockingCollider.activeSelf);

        // A second interval while it still moves adds to the first one's target.
        Interval(platform, Note.E, Note.D);
        Run(0.5f);
        Interval(platform, Note.E, Note.D);
        Run(2.1f);
        // From 1.5, two steps down land at -1.5, which a single step would not reach.
        Assert.Equal(-1.5f, platform.transform.position.y, 3);
    }

    [Fact]
    public void PlatformPastItsRangeGoesToTheLimitAndBackAndRepeatedNotesStay()
    {
        MusicPlatform platform = Platform(-1, 2);
        // A repeated note is an interval of 0, so the platform has not moved after 0.5 s.
        Interval(platform, Note.C, Note.C);
        Run(0.5f);
        Assert.Equal(0f, platform.transform.position.y);

        // C to G asks for four steps, but topRange is 2, so the platform peaks at the limit, 3,
        // and is back at 0 within 5 s.
        Interval(platform, Note.C, Note.G);
        Assert.Equal(3f, Highest(() => platform.transform.position.y, 5f), 3);
        Assert.Equal(0f, platform.transform.position.y, 3);

        Interval(platform, Note.C, Note.D);
        Run(1.1f);
        // reset returns a moved platform to 0, after which C to E reaches 3 as usual.
        platform.reset();
        Run(1.1f);
        Assert.Equal(0f, platform.transform.position.y, 3);
        Interval(platform, Note.C, Note.E);
        Run(2.1f);
        Assert.Equal(3f, platform.transform.position.y, 3);
    }

    /// <summary>
    /// A rotator limited to ±90 degrees whose solution is an interval of 2.
    /// </summary>
    private static MusicRotator Rotator()
    {
        Screen();
        MusicRotator rotator = Level.MusicObject<MusicRotator>("Rotator", Vector3.zero);
        rotator.MAX_ROTATION = 90f;
        rotator.MIN_ROTATION = -90f;
        rotator.solutionIntervall = 2;
        rotator.blockingCollider = Make("Blocker");
        Frames(1);
        return rotator;
    }

    /// <summary>
    /// The turn around the y axis, from -180 to 180 degrees.
    /// </summary>
    private static float Yaw(Transform transform)
    {
        // A positive y rotation in Unity turns +x towards -z, so z is negated to make that turn
        // read as positive: a 90-degree turn maps (1, 0, 0) to (0, 0, -1) and returns 90.
        Vector3 forward = transform.rotation * new Vector3(1f, 0f, 0f);
        return (float)(System.Math.Atan2(-forward.z, forward.x) * 180 / System.Math.PI);
    }

    /// <summary>
    /// Advances one frame for each 0.02 of seconds and keeps the largest value seen, which catches
    /// the peak of a move that overshoots and comes back. With seconds at 0 or less it returns
    /// float.MinValue.
    /// </summary>
    private static float Highest(System.Func<float> value, float seconds)
    {
        float highest = float.MinValue;
        for (float t = 0f; t < seconds; t += 0.02f)
        {
            Frames(1);
            highest = System.Math.Max(highest, value());
        }
        return highest;
    }

    [Fact]
    public void RotatorTurnsByTheIntervalCarryingThePlayerAndResets()
    {
        MusicRotator rotator = Rotator();
        CharacterController player = Make<CharacterController>("Player");
        player.transform.position = new Vector3(1f, 0f, 0f);
        // C to E is two steps of 45 degrees, and the rotator reaches 90 within the 60 frames while
        // OnTriggerStay is sent after each one.
        Interval(rotator, Note.C, Note.E);
        for (int i = 0; i < 60; i++)
        {
            Frames(1);
            rotator.gameObject.SendMessage("OnTriggerStay", player);
        }
        Assert.Equal(90f, Yaw(rotator.transform), 2);
        // Stay comes after the frame's turn here, so the player trails it by the last step.
        Assert.True(Vector3.Distance(new Vector3(0f, 0f, -1f), player.transform.position) < 0.07f);

        rotator.reset();
        Run(1.2f);
        Assert.Equal(0f, Yaw(rotator.transform), 2);
        Assert.False(rotator.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void RotatorStopsAtItsLimitThenTurnsBackAndSolvesInEitherDirection()
    {
        MusicRotator rotator = Rotator();
        // G to E is two steps down, to -90, and still counts as the solution 2, so the blocker
        // goes off.
        Interval(rotator, Note.G, Note.E);
        Run(1.1f);
        Assert.Equal(-90f, Yaw(rotator.transform), 2);
        Assert.False(rotator.blockingCollider.activeSelf);

        // C to C2 is seven steps up, far past +90, so the rotator peaks at the limit and ends at 0
        // with the blocker back on.
        Interval(rotator, Note.C, Note.C2);
        Assert.Equal(90f, Highest(() => Yaw(rotator.transform), 3.5f), 2);
        Assert.Equal(0f, Yaw(rotator.transform), 2);
        Assert.True(rotator.blockingCollider.activeSelf);
    }

    [Fact]
    public void DirectManipulationMovesANearObjectByThePlayersNotesWithinItsLimits()
    {
        Screen();
        MusicPlatform platform = Level.MusicObject<MusicPlatform>("Platform", Vector3.zero);
        platform.topRange = 2;
        // With direct manipulation the platform follows the player's own note events, but only
        // after the near trigger has fired; the notes played before that leave it at 0.
        platform.playerInteractionComponent = platform.gameObject.AddComponent<DirectManipulation>();
        NearObjectTrigger trigger = Level.NearTrigger(platform);
        Material material = platform.renderer.material;
        Frames(1);
        Events.TriggerNoteEvent(Note.C);
        Events.TriggerNoteEvent(Note.E);
        Run(0.1f);
        Assert.Equal(0f, platform.transform.position.y);

        Send(trigger);
        // Being near sets the material's emission to this blue, and leaving resets it to black.
        Assert.Equal(new Color(0f, 0.05f, 0.1411765f), material.GetColor("_EmissionColor"));
        Events.TriggerNoteEvent(Note.C);
        Events.TriggerNoteEvent(Note.E);
        Run(2.1f);
        Assert.Equal(3f, platform.transform.position.y, 3);
        // A second C to E would pass topRange 2, and after 2.1 s the platform is still at 3.
        Events.TriggerNoteEvent(Note.C);
        Events.TriggerNoteEvent(Note.E);
        Run(2.1f);
        Assert.Equal(3f, platform.transform.position.y, 3);
        Send(trigger, "OnTriggerExit");
        Assert.Equal(new Color(0f, 0f, 0f), material.GetColor("_EmissionColor"));
    }

    [Fact]
    public void LinesGlowOnTheirStoneAndGoDarkOnResetAndNotePlatformsShowTheNote()
    {
        // Built with 1 and 2, the line lights only on the stone ID "1_2", not on "1_1", and
        // lighting it also enables _EMISSION on the renderer's second material.
        ConnectionLine line = Level.Line(Make("Line"), 1, 2);
        ConnectionSegment segment = Make<ConnectionSegment>();
        segment.connectionLines = new[] { Level.Line(Make("SegmentLine"), 1, 3) };
        NotePlatform notePlatform = Make<NotePlatform>();
        notePlatform.text = Make<TextMeshPro>();
        notePlatform.puzzleID = 1;
        notePlatform.stoneID = 2;
        Frames(1);
        Events.TriggerStoneNoteEvent("1_1", Note.C);
        Assert.False(line.IsActive());
        Events.TriggerStoneNoteEvent("1_2", Note.E);
        Assert.True(line.IsActive() && line.platformRenderer.materials[1].IsKeywordEnabled("_EMISSION"));
        Assert.Equal("E", notePlatform.text.text);
        // A rest leaves the note platform's last note showing. Only "reset1" clears the text and
        // darkens the line.
        Events.TriggerStoneNoteEvent("1_2", Note.Rest);
        Assert.Equal("E", notePlatform.text.text);
        Events.TriggerStoneNoteEvent("reset1", 0);
        Assert.False(line.IsActive() || line.platformRenderer.materials[1].IsKeywordEnabled("_EMISSION"));
        Assert.Equal("", notePlatform.text.text);

        segment.SetActive(true);
        Assert.True(segment.connectionLines[0].IsActive());
    }

    [Fact]
    public void HearingDoorPlaysItsMelodyAndOpensWhenItIsPlayedBack()
    {
        midi = Level.NotePlayer();
        GameObject go = Make("HearingDoor");
        MusicHearingDoor door = go.AddComponent<MusicHearingDoor>();
        door.animator = go.AddComponent<Animator>();
        door.texts = new[] { Make<TextMeshPro>(), Make<TextMeshPro>() };
        // The door's melody is D then E, heard as MIDI 62 and 64 about a second after the player
        // comes near, with the door's line glowing.
        door.solutionNotes = new[] { Note.D, Note.E };
        door.glowingLine = Level.Line(Make("Line"), 5, 1);
        NearObjectTrigger trigger = Level.NearTrigger(door);
        Frames(1);
        Send(trigger);
        Run(1.1f);
        Assert.True(door.glowingLine.IsActive());
        Assert.Equal(new[] { 62, 64 }, NotesOn(midi));

        // Each played note shows in the next text slot, and leaving clears the texts and the line.
        Events.TriggerNoteEvent(Note.D);
        Assert.Equal("D", door.texts[0].text);
        Send(trigger, "OnTriggerExit");
        Frames(1);
        Assert.Equal("", door.texts[0].text);
        Assert.False(door.glowingLine.IsActive());

        Send(trigger);
        Run(1.1f);
        // D, D is wrong: the second D still shows, the texts clear after about a second, and a
        // second later the melody plays for the third time, with no trigger fired.
        Events.TriggerNoteEvent(Note.D);
        Events.TriggerNoteEvent(Note.D);
        Assert.Equal("D", door.texts[1].text);
        Run(1.1f);
        Assert.Equal("", door.texts[1].text);
        Run(1f);
        Assert.Equal(new[] { 62, 64, 62, 64, 62, 64 }, NotesOn(midi));
        Assert.Empty(door.animator.triggers);

        Events.TriggerNoteEvent(Note.D);
        Events.TriggerNoteEvent(Note.E);
        Assert.Equal(new[] { "OpenDoor" }, door.animator.triggers);
    }

    [Fact]
    public void RhythmicDoorOpensAndClosesOnTheBeatUntilStopped()
    {
        midi = Level.NotePlayer();
        RhythmicDoor door = Make<RhythmicDoor>();
        door.animator = Make<Animator>();
        // StartLoop at 120 bpm first sends patch 9 and then C with a 500 ms quarter beat.
        door.openBeat = 1;
        door.closeBeat = 4;
        door.closedNotes = new[] { Note.C, Note.E };
        door.openNote = Note.G;
        Frames(1);
        door.StartLoop(120);
        Assert.Equal((9, 72, 500L), (midi.playedEvents[1].Value, midi.playedEvents[2].Value, midi.playedEvents[2].Duration));
        // Frames of 1/64 s land on the beats exactly.
        Engine.Run(0.6f, 0.015625f);
        // A beat lasts 0.5 s at 120 bpm, so the first 0.6 s covers the beats at 0 and 0.5.
        Assert.Equal(new[] { 72, 76 }, NotesOn(midi));
        // By 1.6 s two more beats have sounded, E and G, and the door is open. The beat at 2.0 s
        // sounds C again as the door closes.
        Engine.Run(1f, 0.015625f);
        Assert.Equal(new[] { 72, 76, 76, 79 }, NotesOn(midi));
        Assert.Equal("RhythmicDoor_Open", door.animator.state);
        Engine.Run(0.5f, 0.015625f);
        Assert.Equal("RhythmicDoor_Close", door.animator.state);
        Assert.Equal(72, NotesOn(midi).Last());

        door.StopLoop();
        int played = midi.playedEvents.Count;
        Run(2f);
        Assert.Equal(played, midi.playedEvents.Count);
    }

    /// <summary>
    /// Each row gives the note played and the one MIDI note expected in reply, preceded by patch 9.
    /// For example, LowOctave takes E from 64 down to 52, and DiatonicThird answers E with G, 67.
    /// </summary>
    [Theory]
    [InlineData(BuddyStone.BuddyMode.PerfectFifth, Note.F, 72)]
    [InlineData(BuddyStone.BuddyMode.PerfectFifth, Note.G, 60)]
    [InlineData(BuddyStone.BuddyMode.DiatonicThird, Note.E, 67)]
    [InlineData(BuddyStone.BuddyMode.DiatonicThird, Note.H, 74)]
    [InlineData(BuddyStone.BuddyMode.LowOctave, Note.E, 52)]
    public void BuddyStoneGlowsNearAndAnswersOnTheMarimba(BuddyStone.BuddyMode mode, Note note, int answer)
    {
        midi = Level.NotePlayer();
        BuddyStone buddy = Make<BuddyStone>();
        buddy.buddyMode = mode;
        buddy.stoneRenderer = Level.Renderer(buddy.gameObject);
        NearObjectTrigger trigger = Level.NearTrigger(buddy);
        Frames(1);
        Events.TriggerNoteEvent(note);
        Assert.Empty(NotesOn(midi));

        Send(trigger);
        Frames(1);
        Assert.True(buddy.stoneRenderer.materials[0].IsKeywordEnabled("_EMISSION"));
        Events.TriggerNoteEvent(note);
        Assert.Equal(new[] { answer }, NotesOn(midi));
        Assert.Equal(9, midi.playedEvents[1].Value);
        Send(trigger, "OnTriggerExit");
        Frames(1);
        Assert.False(buddy.stoneRenderer.materials[0].IsKeywordEnabled("_EMISSION"));
    }

    [Fact]
    public void TutorialLightsMoveOnWithNotesPlayedNearThem()
    {
        // The light stays inactive until its fields are set, and becoming active shows its
        // tutorial text.
        GameObject go = Make("Light");
        go.SetActive(false);
        Animator animator = go.AddComponent<Animator>();
        InteractiveTutorialLight light = go.AddComponent<InteractiveTutorialLight>();
        light.tutorialText = Make("Tutorial");
        light.tutorialText.SetActive(false);
        light.text1 = Make("Text1");
        light.text2 = Make("Text2");
        light.text2.SetActive(false);
        go.SetActive(true);
        Assert.True(light.tutorialText.activeSelf);

        InteractiveTutorialLightLevel2 light2 = Make<InteractiveTutorialLightLevel2>("Light2");
        Animator animator2 = light2.gameObject.AddComponent<Animator>();
        light2.tutorialText = new[] { Make("T0"), Make("T1"), Make("T2") };
        light2.tutorialText[1].SetActive(false);
        light2.tutorialText[2].SetActive(false);
        light2.solution = new[] { Note.C, Note.E };
        NearObjectTrigger trigger = Level.NearTrigger(light);
        NearObjectTrigger trigger2 = Level.NearTrigger(light2);
        Frames(1);

        Events.TriggerNoteEvent(Note.C);
        Assert.True(light.text1.activeSelf && light2.tutorialText[0].activeSelf);
        Send(trigger);
        Send(trigger2);
        // Once the player is near, C moves the first light from text1 to text2 and fires
        // GotoSpiral, and moves the second light from its first text to its second.
        Events.TriggerNoteEvent(Note.C);
        Assert.True(light.text2.activeSelf && !light.text1.activeSelf);
        Assert.Equal(new[] { "GotoSpiral" }, animator.triggers);
        Assert.True(light2.tutorialText[1].activeSelf && !light2.tutorialText[0].activeSelf);
        // D and then E bring the second light to its last text, with two triggers fired on it in
        // all.
        Events.TriggerNoteEvent(Note.D);
        Events.TriggerNoteEvent(Note.E);
        Assert.True(light2.tutorialText[2].activeSelf && !light2.tutorialText[1].activeSelf);
        Assert.Equal(2, animator2.triggers.Count);
        light.enabled = false;
        Assert.False(light.tutorialText.activeSelf);

        // Stone events also drive the second light: "1_2" with D leaves it in place, while "1_2"
        // with E destroys it and hides its last text. Later events no longer touch that text.
        Events.TriggerStoneNoteEvent("1_1", Note.C);
        Events.TriggerStoneNoteEvent("1_2", Note.D);
        Frames(1);
        Assert.True(light2 != null && light2.tutorialText[2].activeSelf);
        Events.TriggerStoneNoteEvent("1_2", Note.E);
        Frames(1);
        Assert.True(light2 == null);
        Assert.False(light2.tutorialText[2].activeSelf);
        light2.tutorialText[2].SetActive(true);
        Events.TriggerStoneNoteEvent("1_2", Note.E);
        Assert.True(light2.tutorialText[2].activeSelf);
    }

    [Fact]
    public void NearObjectTriggerShowsTheOutlineOnlyWhileThePlayerIsNear()
    {
        ColorHighlighter highlighter = Make<ColorHighlighter>();
        highlighter.outline = highlighter.gameObject.AddComponent<Outline>();
        NearObjectTrigger trigger = Level.NearTrigger(highlighter);
        Frames(1);
        Assert.False(highlighter.outline.enabled);
        Send(trigger);
        Assert.True(highlighter.outline.enabled);
        Send(trigger, "OnTriggerExit");
        Assert.False(highlighter.outline.enabled);
    }

    [Fact]
    public void ArrowBuildsFiveShaftSpritesUpwardsAndTheHeadBelow()
    {
        Arrow arrow = Make<Arrow>();
        // The shaft pieces stack upwards from the arrow's y of 2 in steps of 0.2, up to 2.8. The
        // head sits 0.2 below the arrow, at 1.8, as the sixth child.
        arrow.transform.position = new Vector3(1f, 2f, 0f);
        arrow.arrowStart = new Sprite();
        arrow.arrowEnd = new Sprite();
        Frames(1);
        Transform[] parts = Enumerable.Range(0, arrow.transform.childCount).Select(arrow.transform.GetChild).ToArray();
        Assert.Equal(6, parts.Length);
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(2f + 0.2f * i, parts[i].position.y, 4);
            Assert.Same(arrow.arrowStart, parts[i].GetComponent<SpriteRenderer>().sprite);
        }
        Assert.Equal(1.8f, parts[5].position.y, 4);
        Assert.Same(arrow.arrowEnd, parts[5].GetComponent<SpriteRenderer>().sprite);
    }
}
