using System;
using System.Threading;

/// <summary>
/// One buffer of samples that the recorder fills and the analyzer empties, each on its own thread.
/// </summary>
public class AudioBuffer
{
    readonly float[] SAMPLES;
    readonly object bufferLock = new object();
    private bool isFull;

    public AudioBuffer(int size)
    {
        SAMPLES = new float[size];
    }

    /// <summary>
    /// Waits until the buffer is empty, then fills it.
    /// </summary>
    public void write(float[] samples)
    {
        lock (bufferLock)
        {
            while (isFull)
            {
                Monitor.Wait(bufferLock);
            }
            Array.Copy(samples, SAMPLES, SAMPLES.Length);
            isFull = true;
            Monitor.PulseAll(bufferLock);
        }
    }

    /// <summary>
    /// Waits until the buffer is full, then copies it out and empties it.
    /// </summary>
    public void read(float[] samples)
    {
        lock (bufferLock)
        {
            while (!isFull)
            {
                Monitor.Wait(bufferLock);
            }
            Array.Copy(SAMPLES, samples, SAMPLES.Length);
            isFull = false;
            Monitor.PulseAll(bufferLock);
        }
    }
}
