/*
 * Sets up a recorder and a frequency analyzer and starts both in Start. Each frame it prints the
 * first entry of the analyzer's latest tone conclusion, when there is one.
 */
using MidiPlayerTK;
using UnityEngine;

public class ToneRegocnizer : MonoBehaviour 
{

    FrequencyAnalyzerProcess analyzer;
    RecordingProcess recorder;

    void Start()
    {
        int bufferSize = 44100; 
        

        // Both processes receive the same array of two buffers, each sized to bufferSize.
        AudioBuffer[] inputBuffer = new AudioBuffer[2];
        inputBuffer[0] = new AudioBuffer(bufferSize);
        inputBuffer[1] = new AudioBuffer(bufferSize);

        analyzer = new FrequencyAnalyzerProcess(inputBuffer, bufferSize, bufferSize);
        recorder = new RecordingProcess(inputBuffer,bufferSize, bufferSize);

        recorder.startRecording();
        analyzer.startProcessing();
    }

    void Update()
    {
        
        if (analyzer.getLastToneConclusion().Count>0)
        {
            print("Conclusion: "+analyzer.getLastToneConclusion()[0]);
        }
    }
}
