/*
 * Prepares audio frames for a DSPLib FFT and returns magnitude spectra. The constructor rounds the
 * frame size up to a power of two for the FFT buffer and builds a Hamming window of the unrounded
 * size. setBuffer windows a frame and lays it out centered on index zero, with zeros in between.
 * transformBuffer runs the FFT on that buffer and converts the result to magnitudes, so setBuffer
 * must come first. The window is indexed by sample position, so a frame longer than the
 * constructor size runs past its end.
 */
using UnityEngine;

public class STFT {
    public readonly int BUFFER_SIZE;
    readonly double[] AUDIO_AND_FREQUENCY_BUFFER;
    readonly float[] WINDOW;
    readonly DSPLib.FFT FFT;

    public STFT(int bufferSize)
    {
        // E.g. 44100 becomes 65536, while WINDOW keeps the original 44100 length.
        BUFFER_SIZE = nextPowerOf2(bufferSize);
        AUDIO_AND_FREQUENCY_BUFFER = new double[BUFFER_SIZE];
        WINDOW = new float[bufferSize];
        createWindow();
        FFT = new DSPLib.FFT();
        FFT.Initialize((uint)BUFFER_SIZE, 0u);
    }

    public double[] transformBuffer()
    {
        // Works on the shared buffer each call, so the result reflects the most recent setBuffer.
        return DSPLib.DSP.ConvertComplex.ToMagnitude(FFT.Execute(AUDIO_AND_FREQUENCY_BUFFER));
    }

    public void setBuffer(float[] audioBuffer)
    {
        copyAndProcessBuffer(audioBuffer, AUDIO_AND_FREQUENCY_BUFFER, true);
    }

    void getAbsolute(double[] complexFrequencies)
    {
        double re, im, magnitude;

        for (int i = 0; i < complexFrequencies.Length / 2; i++)
        {
            re = complexFrequencies[2 * i];
            im = complexFrequencies[(2 * i) + 1];

            magnitude = (float)System.Math.Sqrt((re * re) + (im * im));
            complexFrequencies[i] = magnitude;
        }
    }

    void copyAndProcessBuffer(float[] audioBuffer, double[] frequencyBuffer, bool useWindow)
    {
        int aLength = audioBuffer.Length;
        int fLength = frequencyBuffer.Length;

        // keep symmetric around 0
        int counter = 0;
        // The second half of the frame goes first, so the frame's center sample lands at index 0.
        // E.g. with 44100 samples, samples 22050 to 44099 fill indexes 0 to 22049.
        for (int i = aLength / 2; i < aLength; i++)
        {
            if (useWindow)
            {
                frequencyBuffer[counter] = WINDOW[i] * audioBuffer[i];
                counter++;
                continue;
            }

            frequencyBuffer[counter] = audioBuffer[i];
            counter++;
        }
        // count down from the end
        counter = fLength - 1;
        // The first half ends at the last index of the buffer.
        for (int i = aLength / 2 - 1; i >= 0; i--)
        {
            // With 44100 samples and 65536 slots, samples 22049 down to 0 land at indexes 65535
            // down to 43486.
            if (useWindow)
            {
                frequencyBuffer[counter] = WINDOW[i] * audioBuffer[i];
                counter--;
                continue;
            }

            frequencyBuffer[counter] = audioBuffer[i];
            counter--;
        }

        // padding
        for (int i = aLength / 2; i < fLength - aLength / 2; i++)
        {
            // Zeros fill the gap between the two halves: indexes 22050 through 43485 in the 44100
            // example.
            frequencyBuffer[i] = 0f;
        }
    }

    /// <summary>
    /// Over WINDOW.Length points the weight is 0.08 at both ends and rises to about 1.0 in the
    /// middle.
    /// </summary>
    void createWindow()
    {
        for (int i = 0; i < WINDOW.Length; i++)
        {
            // hamming
            WINDOW[i] = (float)(0.54 - 0.46 * System.Math.Cos(2 * System.Math.PI * i / (WINDOW.Length - 1d)));
        }
    }

    /// <summary>
    /// Doubles from 1 until the value reaches number; e.g. 1000 gives 1024, 1024 stays 1024, and 0
    /// or a negative number gives 1.
    /// </summary>
    public static int nextPowerOf2(int number)
    {
        int power;
        for (power = 1; power < number; power <<= 1) ;
        return power;
    }
}
