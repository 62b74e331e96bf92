// Stand-ins for the packages that are devices or plain effects: MidiPlayerTK (a MIDI synthesizer:
// the stream player keeps the events it was handed, in order, for the host to read) and cakeslice
// (Outline, an effect that is only enabled and disabled).
using System.Collections.Generic;
using UnityEngine;

namespace MidiPlayerTK
{
    public enum MPTKCommand
    {
        NoteOn = 0x90,
        ControlChange = 0xB0,
        PatchChange = 0xC0
    }

    public enum MPTKController
    {
        BankSelect = 0
    }

    public class MPTKEvent
    {
        public MPTKCommand Command;
        public int Value;
        public int Channel;
        public long Duration;
        public int Velocity;
        public MPTKController Controller;

        public override string ToString()
        {
            return Command + " " + Value + (Command == MPTKCommand.NoteOn ? " for " + Duration + " ms" : "");
        }
    }

    public class MidiStreamPlayer : MonoBehaviour
    {
        public readonly List<MPTKEvent> playedEvents = new List<MPTKEvent>();
        public readonly List<MPTKEvent> stoppedEvents = new List<MPTKEvent>();

        public void MPTK_PlayEvent(MPTKEvent midiEvent)
        {
            playedEvents.Add(midiEvent);
        }

        public void MPTK_StopEvent(MPTKEvent midiEvent)
        {
            stoppedEvents.Add(midiEvent);
        }
    }
}

namespace cakeslice
{
    public class Outline : Behaviour
    {
    }
}
