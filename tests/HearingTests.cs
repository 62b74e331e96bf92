/*
 * Tests the hearing pipeline from a pure tone up to a named note. Each test feeds a known signal
 * (a generated tone, a hand-made spectrum or a hand-made peak list) into one stage and checks the
 * note or bins that come out. The stages under test are sample buffers through the STFT, peaks
 * from the PeakDetector, note spectra ranked by the TwoWayMismatchAnalyzer, and note naming. Two
 * tests run the threaded recognizers in the engine loop and read their text or console output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static NoteEvent;

public class HearingTests : World
{
    /// <summary>
    /// Fills count samples from the generated tone, so 22050 samples give the analyzer a
    /// half-second buffer at 44100 Hz.
    /// </summary>
    private static float[] Samples(double frequency, int count)
    {
        float[] samples = new float[count];
        Tone(frequency).GetData(samples, 0);
        return samples;
    }

    [Theory]
    [InlineData(440.0, 48)]
    [InlineData(261.6, 39)]
    public void AToneGivesItsNoteTheLowestError(double frequency, int note)
    {
        // Note numbers count semitones from A0, so 440 Hz is 48 (A4) and 261.6 Hz is 39, nine
        // semitones lower (C4); the lowest error sorts first.
        FrequencyAnalyzer analyzer = new FrequencyAnalyzer(22050, 44100);
        analyzer.setBuffer(Samples(frequency, 22050));
        SortedDictionary<double, NoteSpectrum> errors = analyzer.GetErrorForSpectras();
        Assert.Equal(note, errors.First().Value.getNotes().Single());
        Assert.DoesNotContain(errors.Keys, double.IsNaN);

        // A silent buffer of zeros has no peaks, and the analyzer returns null rather than an
        // empty ranking.
        analyzer.setBuffer(new float[22050]);
        Assert.Null(analyzer.GetErrorForSpectras());
    }

    [Fact]
    public void ThreaderTestShowsTheNoteOfEachHalfSecondHeard()
    {
        Microphone.Hear(Tone(440.0));
        ThreaderTest threaderTest = Make<ThreaderTest>();
        threaderTest.text = Make<UnityEngine.UI.Text>();
        Frames(1);
        threaderTest.record();
        // After 0.4 s no half-second of sound has been analysed yet, so the text stays empty; by
        // 0.6 s the first result is shown.
        Run(0.4f);
        Assert.Equal("", threaderTest.text.text);
        Run(0.2f);
        Assert.StartsWith("Note: A4 with Error: ", threaderTest.text.text);
    }

    [Fact]
    public void ToneRecognizerConcludesTheHeardNoteFromItsThreads()
    {
        Microphone.Hear(Tone(440.0));
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Make<ToneRegocnizer>();
            // The recognizer works on threads, so each frame also sleeps 2 ms to give them time;
            // the loop stops at the first printed conclusion or after 2000 frames.
            for (int i = 0; i < 2000 && !printed.ToString().Contains("Conclusion: "); i++)
            {
                Engine.Frame(0.02f);
                Thread.Sleep(2);
            }
        }
        finally
        {
            // Restored in finally so a failing run still leaves the console as it found it.
            Console.SetOut(console);
        }
        Assert.Contains("Conclusion: A4", printed.ToString());
    }

    [Theory]
    [InlineData(0, "A0")]
    [InlineData(3, "C1")]
    [InlineData(40, "C#4")]
    [InlineData(50, "H4")]
    public void NotesAreNamedWithHForB(int note, string name)
    {
        // Counting from A0 = 0, note 3 is C1, 40 is C#4 and 50 is two above A4, written H4 rather
        // than B4.
        Assert.Equal(name, FrequencyAnalyzerProcess.determineNoteFromInterval(note));
    }

    [Fact]
    public void PeakDetectorFindsLocalMaximaAboveTheThresholdInOrder()
    {
        double[] spectrum = new double[200];
        spectrum[50] = 1.0;
        spectrum[80] = 0.5;
        spectrum[81] = 0.5;
        spectrum[120] = 0.05;
        spectrum[150] = 2.0;
        // The flat pair at 80–81 and the 0.05 bump at 120 are expected to be left out, leaving
        // only the maxima at 50 and 150 in ascending order.
        PeakDetector detector = new PeakDetector(0.1f, 1.5f, 10, 10, 190, 200);
        PeakDetector.PeakList peaks = detector.getPeaks(spectrum);
        Assert.Equal(new[] { 50.0, 150.0 }, peaks.getFrequencies());
        Assert.Equal((150.0, 2.0, 2), (peaks.getHighestFrequency(), peaks.getHighestAmplitude(), peaks.getNumberOfPeaks()));

        // Scaled down 10000 times, nothing counts as a peak, yet the highest amplitude (2.0 /
        // 10000 = 0.0002) is still reported.
        double[] quiet = spectrum.Select(v => v / 10000).ToArray();
        peaks = detector.getPeaks(quiet);
        Assert.Equal((0, 0.0002), (peaks.getNumberOfPeaks(), peaks.getHighestAmplitude()));
    }

    [Fact]
    public void StftPadsToAPowerOfTwoAndPeaksAtTheTonesBin()
    {
        // Sizes round up to the next power of two, and a size that already is one (1, 64) is kept.
        Assert.Equal((65536, 1, 64), (STFT.nextPowerOf2(44100), STFT.nextPowerOf2(1), STFT.nextPowerOf2(64)));
        STFT stft = new STFT(1000);
        // 1000 samples are padded to 1024, so a sine of 100 cycles per 1024 samples falls exactly
        // on bin 100.
        float[] samples = Enumerable.Range(0, 1000).Select(i => (float)Math.Sin(2 * Math.PI * 100 * i / 1024)).ToArray();
        stft.setBuffer(samples);
        double[] magnitudes = stft.transformBuffer();
        Assert.Equal(1024, magnitudes.Length);
        // Only the first half of the bins is searched, since a real signal's magnitudes mirror in
        // the upper half.
        Assert.Equal(100, Array.IndexOf(magnitudes, magnitudes.Take(512).Max()));
    }

    [Fact]
    public void MismatchAnalyzerPrefersTheSpectrumWhoseHarmonicsWereMeasured()
    {
        // 440, 880 and 1320 Hz are the first three harmonics of note 48; the candidates 36 and 60
        // lie an octave below and above it.
        PeakDetector.PeakList peaks = new PeakDetector.PeakList(new List<double> { 440, 880, 1320 }, new List<double> { 1.0, 0.5, 0.3 });
        peaks.numberOfPeaks = 3;
        peaks.highestFrequency = 1320;
        peaks.highestAmplitude = 1.0;
        var spectra = new HashSet<NoteSpectrum>(new[] { 36, 48, 60 }.Select(n => new NoteSpectrum(10000f, new HashSet<int> { n })));
        TwoWayMismatchAnalyzer analyzer = new TwoWayMismatchAnalyzer(0.33f);
        Assert.Equal(48, analyzer.findBestMatchingSpectrum(peaks, spectra).getNotes().Single());

        peaks = new PeakDetector.PeakList(new List<double> { 440 }, new List<double> { 1.0 });
        peaks.numberOfPeaks = 1;
        peaks.highestFrequency = 440;
        peaks.highestAmplitude = 1.0;
        // With only the fundamental measured, no error may be NaN and note 48 must still rank
        // first.
        SortedDictionary<double, NoteSpectrum> errors = analyzer.ReturnErrorForSpectras(peaks, spectra);
        Assert.DoesNotContain(errors.Keys, double.IsNaN);
        Assert.Equal(48, errors.First().Value.getNotes().Single());
        // Asking for the best match among no spectra throws.
        Assert.Throws<InvalidOperationException>(() => analyzer.findBestMatchingSpectrum(peaks, new HashSet<NoteSpectrum>()));
    }

    [Fact]
    public void NoteStepsAndSemitonesCountFromC()
    {
        // Steps count the letters between notes (C to E is 2, G back to C is -4), and the zero
        // value on either side gives 0.
        Assert.Equal((2, -4, 0, 0), (getInterval(Note.C, Note.E), getInterval(Note.G, Note.C), getInterval(0, Note.E), getInterval(Note.D, 0)));
        // Semitones follow the enum's declared order, from 1 for its first value up to 13, and its
        // last value gives 0.
        Assert.Equal(new[] { 1, 3, 5, 6, 8, 10, 12, 13, 0 }, Enum.GetValues<Note>().Select(GetSemiTone));
    }
}
