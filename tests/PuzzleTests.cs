/*
 * Runs whole music-stone puzzles: a stone takes a note while the player is near it, and a sequence
 * platform plays its stones in turn and feeds their notes to a music platform. The run then either
 * opens the door or resets every piece. SetStone and Puzzle build the scene with the stones of
 * puzzle 1 already holding their notes. Each test only enters the sequence platform, presses
 * LeftControl and checks the outcome over time.
 */
using System.Collections.Generic;
using System.Linq;
using MidiPlayerTK;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;
using static NoteEvent;

public class PuzzleTests : World
{
    private MidiStreamPlayer midi;

    private static string Text(MusicStone stone)
    {
        return stone.textObj.GetComponent<TextMeshPro>().text;
    }

    /// <summary>
    /// Enters the stone's trigger, plays the note and leaves again, so the stone ends up holding
    /// that note with the player gone.
    /// </summary>
    private MusicStone SetStone(int stoneID, Vector3 position, Note note)
    {
        MusicStone stone = Level.Stone<MusicStone>(1, stoneID, position);
        NearObjectTrigger trigger = Level.NearTrigger(stone);
        Frames(1);
        Send(trigger);
        Events.TriggerNoteEvent(note);
        Send(trigger, "OnTriggerExit");
        return stone;
    }

    [Fact]
    public void MusicStoneTakesThePlayedNoteWhenNearAndPlaysItWithItsChord()
    {
        Screen();
        midi = Level.NotePlayer();
        MusicStone stone = Level.Stone<MusicStone>(1, 1, new Vector3(2f, 0f, 0f));
        ChordDecorator chord = stone.gameObject.AddComponent<ChordDecorator>();
        chord.notes = new[] { Note.E, Note.G };
        chord.beat = Beat.Half;
        LockedMusicStone locked = Level.Stone<LockedMusicStone>(1, 2, Vector3.zero);
        locked.lockedNote = Note.G;
        NearObjectTrigger trigger = Level.NearTrigger(stone);
        var stoneEvents = new List<(string, Note)>();
        Events.RegisterForStoneNoteEvent((id, note) => stoneEvents.Add((id, note)));
        Frames(1);
        // A locked stone shows its locked note from the start.
        Assert.Equal("G", Text(locked));

        // F played while the player is away leaves the stone empty. Once the player is near, the
        // stone's line lights, and D both labels the stone and spawns a floating text D.
        Events.TriggerNoteEvent(Note.F);
        Assert.Equal("", Text(stone));
        Send(trigger);
        Assert.True(stone.GetComponent<ConnectionLine>().IsActive());
        Events.TriggerNoteEvent(Note.D);
        Assert.Equal("D", Text(stone));
        Assert.Equal("D", Object.FindObjectOfType<FloatingText>().GetComponent<UnityEngine.UI.Text>().text);
        Events.TriggerNoteEvent(Note.G);
        Assert.Equal("G", Text(locked));

        int before = midi.playedEvents.Count;
        // PlayNote returns the stone's note and raises the stone event "1_1" with it. It plays G
        // at 79, followed by the chord's E and G at 64 and 67.
        Assert.Equal(Note.G, stone.PlayNote(100));
        Assert.Equal(("1_1", Note.G), stoneEvents.Last());
        Assert.Equal(new[] { 79, 64, 67 }, NotesOn(midi, before));

        // After ResetNote the stone holds Rest: PlayNote still raises the event but sounds
        // nothing.
        stone.ResetNote();
        Assert.Equal("", Text(stone));
        before = midi.playedEvents.Count;
        Assert.Equal(Note.Rest, stone.PlayNote(100));
        Assert.Equal(("1_1", Note.Rest), stoneEvents.Last());
        Assert.Equal(before, midi.playedEvents.Count);
    }

    private (StartSequencePlatform, MusicPlatform, Door) Puzzle(Note firstNote, Note secondNote)
    {
        Screen();
        midi = Level.NotePlayer();
        MusicStone first = SetStone(1, new Vector3(4f, 0f, 0f), firstNote);
        MusicStone second = SetStone(2, new Vector3(4f, 0f, 4f), secondNote);
        MusicPlatform platform = Level.MusicObject<MusicPlatform>("Platform", new Vector3(8f, 0f, 2f));
        platform.topRange = 4;
        // The platform is solved by C to E, two steps, and may climb up to four steps.
        platform.solutionInterval = 2;
        platform.blockingCollider = Make("Blocker");
        Door door = Make<Door>("Door");
        StartSequencePlatform sequence = Level.SequencePlatform(Vector3.zero, new[] { first, second }, new MusicObject[] { platform }, new[] { Note.C, Note.E });
        sequence.door = door;
        sequence.connectionSegments = new[] { Make<ConnectionSegment>() };
        sequence.connectionSegments[0].connectionLines = new[] { Level.Line(Make("Segment"), 9, 1) };
        sequence.playableDirectorSequence = Make<PlayableDirector>();
        sequence.solutionMusic = new AudioClip();
        sequence.hint = Make("Hint").AddComponent<StoneHint>();
        sequence.hint.gameObject.AddComponent<Animator>();
        sequence.hint.animationName = "HintMelody";
        Frames(1);
        return (sequence, platform, door);
    }

    [Fact]
    public void SequenceOfTheSolutionMovesThePlatformAndOpensTheDoor()
    {
        var (sequence, platform, door) = Puzzle(Note.C, Note.E);
        GameObject prompt = Field<GameObject>(sequence, "startSequenceUI");
        Send(sequence);
        Frames(1);
        Assert.True(sequence.GetComponent<ConnectionLine>().IsActive() && prompt.activeSelf);

        // LeftControl starts the run. Within 1.5 s both stones have sounded, C and E, the segment
        // line glows, and the hint plays HintMelody at 100 / 60, about 1.67 times normal speed.
        Press(KeyCode.LeftControl);
        Assert.False(prompt.activeSelf);
        Run(1.5f);
        Assert.Equal(new[] { 72, 76 }, NotesOn(midi));
        Assert.True(sequence.connectionSegments[0].connectionLines[0].IsActive());
        Animator hint = sequence.hint.GetComponent<Animator>();
        Assert.Equal(("HintMelody", 100f / 60f), (hint.state, hint.speed));
        // A press while the result is awaited starts no second run.
        Run(1f);
        Press(KeyCode.LeftControl);
        Run(5.5f);
        // By 8 s the two-step interval has raised the platform to 3, which solves it and removes
        // the blocker. The door has sunk by 4, and the cutscene and solution music are playing.
        Assert.Equal(new[] { 72, 76 }, NotesOn(midi));
        Assert.Equal(3f, platform.transform.position.y, 3);
        Assert.Equal(-4f, door.transform.position.y, 3);
        Assert.True(platform.IsSolved());
        Assert.False(platform.blockingCollider.activeSelf);
        Assert.Equal(PlayState.Playing, sequence.playableDirectorSequence.state);
        Assert.Same(sequence.solutionMusic, sequence.GetComponent<AudioSource>().clip);
    }

    [Fact]
    public void WrongSequenceResetsTheObjectsSegmentsLinesAndNotePlatforms()
    {
        // C to D is one step, not the solution 2.
        var (sequence, platform, door) = Puzzle(Note.C, Note.D);
        NotePlatform notePlatform = Make<NotePlatform>();
        notePlatform.text = Make<TextMeshPro>();
        notePlatform.puzzleID = 1;
        notePlatform.stoneID = 2;
        Send(sequence);
        Press(KeyCode.LeftControl);
        Run(2.5f);
        // The platform first moves the wrong step, to 1.5, and the note platform for stone 2 shows
        // D. The wrong-solution clip follows, and by 6.5 s every piece is reset.
        Assert.Equal(1.5f, platform.transform.position.y, 3);
        Assert.Equal("D", notePlatform.text.text);
        Run(1f);
        Assert.Same(sequence.wrongSolution, sequence.GetComponent<AudioSource>().clip);
        Run(3f);
        Assert.Equal(0f, platform.transform.position.y, 3);
        Assert.Equal(0f, door.transform.position.y);
        Assert.False(platform.IsSolved() || sequence.connectionSegments[0].connectionLines[0].IsActive());
        Assert.DoesNotContain(sequence.musicStoneList.Select(s => s.GetComponent<ConnectionLine>()).Append(sequence.GetComponent<ConnectionLine>()), l => l.IsActive());
        Assert.Equal("", notePlatform.text.text);
    }
}
