using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Finds spectral peaks in a magnitude spectrum and reuses one PeakList, so each call overwrites
/// the result of the previous call.
/// </summary>
public class PeakDetector
{
    // INNER CLASS
    public class PeakList
    {
        // holds frequency and amplitude values of the detected peaks
        public readonly List<double> FREQUENCIES;
        public readonly List<double> AMPLITUDES;
        // stores the highest frequency and amplitude values found in the signal
        public double highestFrequency;
        public double highestAmplitude;
        public int numberOfPeaks;

        /// <summary>
        /// The lists are kept by reference, so reset() clears the caller's lists too.
        /// </summary>
        public PeakList(List<double> frequencies, List<double> amplitudes)
        {
            FREQUENCIES = frequencies;
            AMPLITUDES = amplitudes;

            highestAmplitude = 0;
            highestFrequency = 0;
            numberOfPeaks = 0;
        }

        public double getFrequency(int index)
        {
            return FREQUENCIES[index];
        }

        public double getAmplitude(int index)
        {
            return AMPLITUDES[index];
        }

        /// <summary>
        /// Called at the start of every detection so stale peaks never carry into the next frame.
        /// </summary>
        public void reset()
        {
            FREQUENCIES.Clear();
            AMPLITUDES.Clear();
            highestAmplitude = 0;
            highestFrequency = 0;
            numberOfPeaks = 0;
        }

        public double getHighestFrequency()
        {
            return highestFrequency;
        }
        
        public int getNumberOfPeaks()
        {
            return numberOfPeaks;
        }

        public double getHighestAmplitude()
        {
            return highestAmplitude;
        }

        public List<double> getFrequencies()
        {
            return FREQUENCIES;
        }
    };
    // MEMBERS
    readonly PeakList PEAK_LIST;
    int m_averageBufferSize;
    float m_averageAmpRatio;
    float m_minAmpRatio;
    int m_maxFrequencyBin;
    int m_minFrequencyBin;
    int m_sampleRate;
    float m_minAmplitude;

    // PUBLIC METHODS
    public PeakDetector(float minAmpRatio, float averageAmpRatio, int averageBufferSize, int minFrequencyBin, int maxFrequencyBin, int sampleRate)
    {
        m_averageBufferSize = averageBufferSize;
        m_minAmpRatio = minAmpRatio;
        m_averageAmpRatio = averageAmpRatio;
        m_minFrequencyBin = minFrequencyBin;
        m_maxFrequencyBin = maxFrequencyBin;
        m_sampleRate = sampleRate;

        List<double> peakFrequencies = new List<double>(100);
        List<double> peakAmplitudes = new List<double>(100);

        m_minAmplitude = 0.001f;

        PEAK_LIST = new PeakList(peakFrequencies, peakAmplitudes);
    }


    /// <summary>
    /// The returned list is the detector's shared instance and stays valid only until the next
    /// call.
    /// </summary>
    public PeakList getPeaks(double[] frequencies)
    {
        PEAK_LIST.reset();

        // The highest amplitude is stored before the early return, so callers see it even when no
        // peaks are found.
        double highestAmplitude = getHighestAmplitude(frequencies);
        PEAK_LIST.highestAmplitude = highestAmplitude;

        // dont look for peaks in very low signals
        if (highestAmplitude < m_minAmplitude)
        {
            return PEAK_LIST;
        }

        detectPeaks(frequencies, highestAmplitude);

        return PEAK_LIST;
    }

 

    // PRIVATE METHODS
    double getHighestAmplitude(double[] frequencyBuffer)
    {
        // go through the whole buffer and store the highest value
        double maxValue = 0;
        // The loop bounds must lie inside the buffer.
        for (int i = m_minFrequencyBin; i < m_maxFrequencyBin; i++)
        {
            if (frequencyBuffer[i] > maxValue)
            {
                maxValue = frequencyBuffer[i];
            }
        }

        return maxValue;
    }

    void detectPeaks(double[] frequencyBuffer, double highestAmplitude)
    {
        // Converts a bin index to Hertz, e.g. 44100 / 65536 gives about 0.67 Hz per bin.
        float binWidth = (float)m_sampleRate / frequencyBuffer.Length;
        // With minAmpRatio 0.1 and a maximum of 2.0, only bins above 0.2 can become peaks.
        double threshold = highestAmplitude * m_minAmpRatio;

        // Bins run in ascending order, so the frequencies are added sorted and the last peak is
        // the highest one.
        for (int i = m_minFrequencyBin; i < m_maxFrequencyBin; i++)
        {
            // peak has to be higher than maximal amplitude times predefined multiplier
            if (frequencyBuffer[i] > threshold && checkForLocalMaxima(frequencyBuffer, i))
            {
                // check if current value is higher than local average, multiplied by the predefined factor
                double averageValue = getAverageAmplitude(frequencyBuffer, i) * m_averageAmpRatio;

                if (frequencyBuffer[i] > averageValue)
                {
                    PEAK_LIST.numberOfPeaks++;

                    // save peak in referenced list
                    float f = i * binWidth;
                    PEAK_LIST.FREQUENCIES.Add(f);
                    PEAK_LIST.AMPLITUDES.Add(frequencyBuffer[i]);

                    // Each new peak overwrites this, which leaves the highest peak frequency once
                    // the loop ends.
                    PEAK_LIST.highestFrequency = f;

                    if (frequencyBuffer[i] > PEAK_LIST.highestAmplitude)
                    {
                        PEAK_LIST.highestAmplitude = frequencyBuffer[i];
                    }
                }
            }
        }
    }

    private double getAverageAmplitude(double[] frequencyBuffer, int index)
    {
        // An odd buffer size loses one sample; size 5 averages indices i-2 to i+1 but still
        // divides by 5.
        int minIndex = index - (m_averageBufferSize / 2);
        int maxIndex = index + (m_averageBufferSize / 2);

        double average = 0;

        // The window reaches averageBufferSize/2 bins below minFrequencyBin and above
        // maxFrequencyBin, so those bins must exist.
        for (int i = minIndex; i < maxIndex; i++)
        {
            average += frequencyBuffer[i];
        }

        average /= m_averageBufferSize;

        return average;
    }

    /// <summary>
    /// Strict comparisons on both sides, so a flat-topped peak of two equal bins is never reported.
    /// </summary>
    private bool checkForLocalMaxima(double[] frequencyBuffer, int index)
    {
        // Reads index-1 and index+1, so minFrequencyBin must be at least 1 and maxFrequencyBin
        // below the buffer length.
        if (frequencyBuffer[index - 1] < frequencyBuffer[index] && frequencyBuffer[index] > frequencyBuffer[index + 1])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The argument is an int, so only whole-number thresholds can be set through here.
    /// </summary>
    public void setMinAmplitude(int minAmplitude)
    {
        m_minAmplitude = minAmplitude;
    }
}
