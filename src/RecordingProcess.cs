using System.Threading;
using UnityEngine;

/// <summary>
/// Records from the microphone and, on a thread of its own, copies each bufferSize samples into the
/// buffers in turn.
/// </summary>
public class RecordingProcess
{
    readonly AudioBuffer[] BUFFERS;
    readonly int BUFFER_SIZE;
    readonly int SAMPLE_RATE;
    private string device;
    private AudioClip clip;

    public RecordingProcess(AudioBuffer[] buffers, int bufferSize, int sampleRate)
    {
        BUFFERS = buffers;
        BUFFER_SIZE = bufferSize;
        SAMPLE_RATE = sampleRate;
    }

    public void startRecording()
    {
        device = Microphone.devices[0];
        // The looping clip holds a second more than one buffer, so a full buffer is read while the
        // next one is recorded.
        clip = Microphone.Start(device, true, BUFFER_SIZE / SAMPLE_RATE + 1, SAMPLE_RATE);
        Thread thread = new Thread(record);
        thread.IsBackground = true;
        thread.Start();
    }

    private void record()
    {
        float[] samples = new float[BUFFER_SIZE];
        int readPosition = 0;
        int lastPosition = 0;
        int recorded = 0;
        int bufferIndex = 0;

        while (true)
        {
            int position = Microphone.GetPosition(device);
            recorded += (position - lastPosition + clip.samples) % clip.samples;
            lastPosition = position;

            if (recorded < BUFFER_SIZE)
            {
                Thread.Sleep(10);
                continue;
            }

            clip.GetData(samples, readPosition);
            readPosition = (readPosition + BUFFER_SIZE) % clip.samples;
            recorded -= BUFFER_SIZE;
            BUFFERS[bufferIndex].write(samples);
            bufferIndex = (bufferIndex + 1) % BUFFERS.Length;
        }
    }
}
