/*
 * Gives each test a fresh world and helpers to drive it. The constructor resets Engine and nulls
 * three scripts' private static singleton fields through reflection, so tests never share
 * instances. Objects come from Level, time advances through Engine in 0.02-second frames, and
 * input helpers hold a key or button down for one frame, then up for one.
 */
using System;
using System.Linq;
using System.Reflection;
using MidiPlayerTK;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world: the engine stand-in and the scripts' own singletons are
/// reset. Level builds what a scene would hold.
/// </summary>
public abstract class World
{
    protected World()
    {
        Engine.Reset();
        // Each pair names a type and its private static field; if a name matches no field,
        // GetField returns null and the SetValue call throws, so every test fails at construction.
        foreach (var (type, field) in new[] { (typeof(EventManager), "eventManager"), (typeof(FloatingTextController), "singleton"), (typeof(FadingScreen), "singleTonFadingScreen") })
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }

    protected static GameObject Make(string name, string tag = "Untagged")
    {
        return Level.Make(name, tag);
    }

    protected static T Make<T>(string name = "object", string tag = "Untagged") where T : Component
    {
        return Level.Make(name, tag).AddComponent<T>();
    }

    protected static T Field<T>(object target, string name)
    {
        // Climbing BaseType with DeclaredOnly finds private fields declared on base classes, which
        // one lookup on the derived type would miss.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new MissingFieldException(name);
    }

    protected static EventManager Events
    {
        get { return EventManager.Instance(); }
    }

    /// <summary>
    /// A camera at the origin, the canvas and the text prefabs, which the music objects' displays
    /// need.
    /// </summary>
    protected static void Screen()
    {
        Make<Camera>("Main Camera", "MainCamera");
        Level.Canvas();
        Level.Prefabs();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(0.02f);
        }
    }

    protected static void Run(float seconds)
    {
        Engine.Run(seconds);
    }

    protected static void Press(KeyCode key)
    {
        PressKey(key.ToString());
    }

    protected static void PressKey(string key)
    {
        // The release frame lets scripts see the key come up, so two presses in a row register as
        // two.
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    protected static void PressButton(string button)
    {
        Input.SetButton(button, true);
        Frames(1);
        Input.SetButton(button, false);
        Frames(1);
    }

    protected static void Send(Component trigger, string message = "OnTriggerEnter")
    {
        // The handler receives a new CharacterController on an object named "player" as its
        // collider.
        trigger.gameObject.SendMessage(message, Make<CharacterController>("player"));
    }

    protected static int[] NotesOn(MidiStreamPlayer midi, int from = 0)
    {
        // A nonzero from skips that many recorded events of any command, so passing an earlier
        // count returns only notes started since.
        return midi.playedEvents.Skip(from).Where(e => e.Command == MPTKCommand.NoteOn).Select(e => e.Value).ToArray();
    }

    /// <summary>
    /// One second of a tone with a few falling harmonics.
    /// </summary>
    protected static AudioClip Tone(double frequency)
    {
        // 44100 samples at the 44100 Hz rate below give one second of mono audio.
        float[] samples = new float[44100];
        for (int i = 0; i < samples.Length; i++)
        {
            for (int h = 1; h <= 4; h++)
            {
                // Harmonic h runs at h times the base frequency with amplitude 1/h, so 440 Hz
                // yields 440, 880, 1320 and 1760 Hz at 1, 1/2, 1/3 and 1/4.
                samples[i] += (float)(Math.Sin(2 * Math.PI * h * frequency * i / 44100) / h);
            }
        }
        AudioClip clip = AudioClip.Create("tone", samples.Length, 1, 44100, false);
        clip.SetData(samples, 0);
        return clip;
    }
}
