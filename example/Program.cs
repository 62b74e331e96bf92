using System;
using System.Collections.Generic;
using System.IO;
using MidiPlayerTK;
using UnityEngine;

/// <summary>
/// The engine's part for one level: builds what the scene holds, runs frames on the stand-in and
/// gives the input a player would, then prints what the player would see and hear.
/// </summary>
public static class Program
{
    private const float FRAME = 0.02f;
    private const float NEAR = 1.5f;

    private static TextWriter output;
    private static PlayerController player;
    private static MidiStreamPlayer midi;
    private static int midiEventsShown;
    private static readonly List<MonoBehaviour> triggers = new List<MonoBehaviour>();
    private static readonly HashSet<MonoBehaviour> touching = new HashSet<MonoBehaviour>();

    public static void Main()
    {
        // The scripts' own logging goes to stderr, so stdout shows what a player sees and hears.
        output = Console.Out;
        Console.SetOut(Console.Error);

        Level.Canvas();
        Level.Prefabs();
        midi = Level.NotePlayer();
        player = Level.Player();
        Level.MainCamera(player.transform);
        MusicInterface musicInterface = Level.MusicInterface();
        musicInterface.instrument = NotePlayer.MidiInstrument.Esthers_Panflute;
        for (int i = 0; i < 8; i++)
        {
            musicInterface.UnlockNewNote();
        }

        MusicStone first = Level.Stone<MusicStone>(1, 1, new Vector3(4f, 0f, 0f));
        MusicStone second = Level.Stone<MusicStone>(1, 2, new Vector3(4f, 0f, 4f));
        triggers.Add(Level.NearTrigger(first));
        triggers.Add(Level.NearTrigger(second));
        MusicPlatform platform = Level.MusicObject<MusicPlatform>("MusicPlatform", new Vector3(8f, 0f, 2f));
        platform.topRange = 4;
        platform.solutionInterval = 2;
        Door door = Level.Make("Door").AddComponent<Door>();
        door.transform.position = new Vector3(12f, 0f, 2f);
        StartSequencePlatform sequence = Level.SequencePlatform(new Vector3(0f, 0f, 4f), new[] { first, second },
            new MusicObject[] { platform }, new[] { NoteEvent.Note.C, NoteEvent.Note.E });
        sequence.door = door;
        triggers.Add(sequence);

        Run(0.1f);
        output.WriteLine("The player walks up to the first stone and plays 1.");
        WalkTo(first.transform.position);
        Play(KeyCode.Alpha1);
        output.WriteLine("The player walks up to the second stone and plays 3.");
        WalkTo(second.transform.position);
        Play(KeyCode.Alpha3);
        output.WriteLine("Stones: " + Text(first) + ", " + Text(second));
        output.WriteLine("The player steps onto the sequence platform and presses LeftControl.");
        WalkTo(sequence.transform.position);
        Play(KeyCode.LeftControl);
        Run(8f);
        output.WriteLine($"Music platform height: {platform.transform.position.y:F2}");
        output.WriteLine($"Door height: {door.transform.position.y:F2}");
    }

    private static string Text(MusicStone stone)
    {
        return stone.name + " shows \"" + stone.textObj.GetComponent<TMPro.TextMeshPro>().text + "\"";
    }

    private static void Play(KeyCode key)
    {
        Input.SetKey(key, true);
        Run(FRAME);
        Input.SetKey(key, false);
        Run(0.5f);
    }

    /// <summary>
    /// Holds the stick towards the target; the input is turned -45 degrees by the controller, so
    /// the stick is turned back by as much.
    /// </summary>
    private static void WalkTo(Vector3 target)
    {
        while (Flat(target - player.transform.position).magnitude > 0.2f)
        {
            Vector3 stick = Quaternion.Euler(0f, 45f, 0f) * Flat(target - player.transform.position).normalized;
            Input.SetAxis("Horizontal", stick.x);
            Input.SetAxis("Vertical", stick.z);
            Run(FRAME);
        }
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", 0f);
        Run(FRAME);
    }

    private static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    /// <summary>
    /// Runs frames and does the physics' part: the ground holds the player, and the triggers near
    /// the player hear of it entering and leaving.
    /// </summary>
    private static void Run(float seconds)
    {
        for (float t = 0f; t < seconds - FRAME / 2; t += FRAME)
        {
            Engine.Frame(FRAME);
            Vector3 position = player.transform.position;
            player.transform.position = new Vector3(position.x, 0f, position.z);
            foreach (MonoBehaviour trigger in triggers)
            {
                bool near = Flat(trigger.transform.position - player.transform.position).magnitude < NEAR;
                if (near != touching.Contains(trigger))
                {
                    trigger.gameObject.SendMessage(near ? "OnTriggerEnter" : "OnTriggerExit", player.GetComponent<CharacterController>());
                    output.WriteLine((near ? "  enters " : "  leaves ") + trigger.name);
                    if (near)
                    {
                        touching.Add(trigger);
                    }
                    else
                    {
                        touching.Remove(trigger);
                    }
                }
            }
            for (; midiEventsShown < midi.playedEvents.Count; midiEventsShown++)
            {
                output.WriteLine($"  {Time.time:F2} s  MIDI {midi.playedEvents[midiEventsShown]}");
            }
        }
    }
}
