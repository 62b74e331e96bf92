using System;
using System.Collections.Generic;

/// <summary>
/// Finds how well each candidate note spectrum fits one buffer of samples: its STFT, the peaks of
/// that, and the two-way mismatch error of each spectrum.
/// </summary>
public class FrequencyAnalyzer
{
    private const float MIN_AMP_RATIO = 0.1f;
    private const float AVERAGE_AMP_RATIO = 1.5f;
    private const int AVERAGE_BUFFER_SIZE = 20;
    private const float MIN_FREQUENCY = 50f;
    private const float MAX_FREQUENCY = 10000f;
    private const float P_TO_M_WEIGHT = 0.33f;

    readonly STFT stft;
    readonly PeakDetector peakDetector;
    readonly TwoWayMismatchAnalyzer mismatchAnalyzer;
    readonly SpectrumList spectrumList;

    public FrequencyAnalyzer(int bufferSize, int sampleRate)
    {
        stft = new STFT(bufferSize);
        // The peak detector counts in bins of the padded spectrum, kept inside the buffer with room
        // for its averaging window.
        float binWidth = (float)sampleRate / stft.BUFFER_SIZE;
        int minBin = Math.Max((int)(MIN_FREQUENCY / binWidth), AVERAGE_BUFFER_SIZE);
        int maxBin = Math.Min((int)(MAX_FREQUENCY / binWidth), stft.BUFFER_SIZE - AVERAGE_BUFFER_SIZE);
        peakDetector = new PeakDetector(MIN_AMP_RATIO, AVERAGE_AMP_RATIO, AVERAGE_BUFFER_SIZE, minBin, maxBin, sampleRate);
        mismatchAnalyzer = new TwoWayMismatchAnalyzer(P_TO_M_WEIGHT);
        spectrumList = new SpectrumList();
    }

    public void setBuffer(float[] samples)
    {
        stft.setBuffer(samples);
    }

    /// <summary>
    /// The error of each spectrum, lowest first; null where the buffer has no peaks.
    /// </summary>
    public SortedDictionary<double, NoteSpectrum> GetErrorForSpectras()
    {
        PeakDetector.PeakList peaks = peakDetector.getPeaks(stft.transformBuffer());
        if (peaks.getNumberOfPeaks() == 0)
        {
            return null;
        }
        return mismatchAnalyzer.ReturnErrorForSpectras(peaks, spectrumList.getSpectra());
    }
}
