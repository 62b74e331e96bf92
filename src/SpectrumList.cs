/*
 * Keeps a set of candidate note spectra. One single-note spectrum for each number from 15 to 75 is
 * built once. Special spectra can be added on top and later removed together.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpectrumList
{
    readonly HashSet<NoteSpectrum> STANDARD_SPECTRA;
    readonly HashSet<NoteSpectrum> SPECIAL_SPECTRA;
    public SpectrumList()
    {
        STANDARD_SPECTRA = new HashSet<NoteSpectrum>();
        SPECIAL_SPECTRA = new HashSet<NoteSpectrum>();
        generateMonophoneSpectras();
    }
    public void resetSpectra()
    {
        // Takes the added specials out of the standard set, then empties the special set.
        STANDARD_SPECTRA.ExceptWith(SPECIAL_SPECTRA);
        SPECIAL_SPECTRA.Clear();
    }
    public void addSpecialSpectra(HashSet<int> notes)
    {
        SPECIAL_SPECTRA.Add(new NoteSpectrum(10000f, notes));
        STANDARD_SPECTRA.UnionWith(SPECIAL_SPECTRA);
    }
    private void generateMonophoneSpectras()
    {
        // i runs from 15 to 75 inclusive, giving 61 spectra, all built with the same 10000f
        // argument.
        for (int i = 15; i < 76; i++)
        {
            HashSet<int> set = new HashSet<int>();
            set.Add(i);

            STANDARD_SPECTRA.Add(new NoteSpectrum(10000f, set));
        }
    }

    public HashSet<NoteSpectrum> getSpectra()
    {
        // Returns the live set, so later additions and resets are visible to callers holding it.
        return STANDARD_SPECTRA;
    }
}
