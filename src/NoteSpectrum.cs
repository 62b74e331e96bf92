using System;
using System.Collections.Generic;

/// <summary>
/// The ideal peaks of one or more notes: every harmonic of each note up to maxFrequency, sorted
/// ascending for the mismatch analyzer's search.
/// </summary>
public class NoteSpectrum
{
    // A note number counts semitones above A0, so 48 is A4 at 440 Hz.
    private const double A0_FREQUENCY = 27.5;

    readonly HashSet<int> NOTES;
    readonly List<double> SPECTRUM;

    public NoteSpectrum(float maxFrequency, HashSet<int> notes)
    {
        NOTES = notes;
        SPECTRUM = new List<double>();
        foreach (int note in notes)
        {
            double fundamental = A0_FREQUENCY * Math.Pow(2, note / 12.0);
            for (int harmonic = 1; harmonic * fundamental <= maxFrequency; harmonic++)
            {
                SPECTRUM.Add(harmonic * fundamental);
            }
        }
        SPECTRUM.Sort();
    }

    public HashSet<int> getNotes()
    {
        return NOTES;
    }

    public List<double> getSpectrum()
    {
        return SPECTRUM;
    }
}
