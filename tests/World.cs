using System;
using System.Reflection;
using MidiPlayerTK;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world: the engine stand-in and the scripts' own singletons are
/// reset, and the helpers build the few objects that a scene would hold.
/// </summary>
public abstract class World
{
    protected World()
    {
        Engine.Reset();
        ClearStatic(typeof(EventManager), "eventManager");
        ClearStatic(typeof(FloatingTextController), "singleton");
        ClearStatic(typeof(FadingScreen), "singleTonFadingScreen");
    }

    private static void ClearStatic(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    protected static GameObject Make(string name, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        return go;
    }

    protected static T Make<T>(string name = "object", string tag = "Untagged") where T : Component
    {
        return Make(name, tag).AddComponent<T>();
    }

    protected static T Private<T>(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new MissingFieldException(field);
    }

    protected static MidiStreamPlayer NotePlayerObject()
    {
        GameObject go = Make("NotePlayer", "NotePlayer");
        go.AddComponent<AudioSource>();
        MidiStreamPlayer midi = go.AddComponent<MidiStreamPlayer>();
        go.AddComponent<NotePlayer>().midiPlayer = midi;
        return midi;
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(0.02f);
        }
    }

    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    protected static void Press(string button)
    {
        Input.SetButton(button, true);
        Frames(1);
        Input.SetButton(button, false);
        Frames(1);
    }

    protected static void Enter(Component trigger, string message = "OnTriggerEnter")
    {
        trigger.gameObject.SendMessage(message, Make<CharacterController>("player"));
    }

    /// <summary>
    /// One second of a tone with a few falling harmonics.
    /// </summary>
    protected static AudioClip Tone(double frequency, int sampleRate = 44100)
    {
        float[] samples = new float[sampleRate];
        for (int i = 0; i < samples.Length; i++)
        {
            double t = (double)i / sampleRate;
            for (int h = 1; h <= 4; h++)
            {
                samples[i] += (float)(Math.Sin(2 * Math.PI * h * frequency * t) / h);
            }
        }
        AudioClip clip = AudioClip.Create("tone", samples.Length, 1, sampleRate, false);
        clip.SetData(samples, 0);
        return clip;
    }
}
