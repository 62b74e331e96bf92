using System.Collections.Generic;
using System.Linq;
using System.Threading;

/// <summary>
/// On a thread of its own, takes each full buffer in turn and keeps the notes of the spectrum that
/// fits it best as the last tone conclusion.
/// </summary>
public class FrequencyAnalyzerProcess
{
    // The game's own naming, with H for B.
    static readonly string[] NOTE_NAMES = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "H" };

    readonly AudioBuffer[] BUFFERS;
    readonly float[] SAMPLES;
    readonly FrequencyAnalyzer analyzer;
    private volatile List<string> lastToneConclusion = new List<string>();

    public FrequencyAnalyzerProcess(AudioBuffer[] buffers, int bufferSize, int sampleRate)
    {
        BUFFERS = buffers;
        SAMPLES = new float[bufferSize];
        analyzer = new FrequencyAnalyzer(bufferSize, sampleRate);
    }

    public void startProcessing()
    {
        Thread thread = new Thread(process);
        thread.IsBackground = true;
        thread.Start();
    }

    private void process()
    {
        int bufferIndex = 0;
        while (true)
        {
            BUFFERS[bufferIndex].read(SAMPLES);
            bufferIndex = (bufferIndex + 1) % BUFFERS.Length;

            analyzer.setBuffer(SAMPLES);
            SortedDictionary<double, NoteSpectrum> errorForSpectras = analyzer.GetErrorForSpectras();
            if (errorForSpectras != null && errorForSpectras.Count > 0)
            {
                lastToneConclusion = errorForSpectras.First().Value.getNotes().OrderBy(n => n).Select(determineNoteFromInterval).ToList();
            }
        }
    }

    /// <summary>
    /// Empty before the first conclusion.
    /// </summary>
    public List<string> getLastToneConclusion()
    {
        return lastToneConclusion;
    }

    /// <summary>
    /// A note counts semitones above A0, so 39 gives "C4" and 48 gives "A4".
    /// </summary>
    public static string determineNoteFromInterval(int note)
    {
        int semitonesAboveC0 = note + 9;
        return NOTE_NAMES[semitonesAboveC0 % 12] + semitonesAboveC0 / 12;
    }
}
