/*
 * Starts two threads that print a shared counter, then reads microphone audio recorded into a
 * looping one-second clip at 44100 Hz. Each frame compares the microphone write position with the
 * clip's midpoint to copy the half that has just been filled into a 22050-sample buffer. That
 * buffer goes to FrequencyAnalyzer, and the note of the lowest-error spectrum is shown in the Text
 * field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class ThreaderTest : MonoBehaviour
{
    public class ThreadTestClass
    {
        /// <summary>
        /// Static, so both test threads increment and print the same counter.
        /// </summary>
        static private int counter;
        private string name;
        public ThreadTestClass(string name)
        {
            this.name = name;
        }
        public void ThreadMethod()
        {
            for (int i = 0; i < 10; ++i)
            {
                print(name + " Counter: " + counter++);
            }
        }
    }

    private string[] devices;
    private AudioClip clip;
    /// <summary>
    /// Holds half a second, which is half of the 44100-sample looping clip, so each read copies
    /// exactly one half.
    /// </summary>
    private float[] data = new float[22050];
    private HashSet<int> currentNotes = new HashSet<int>();
    private FrequencyAnalyzer freqAnalyzer;


    private bool isProcessing;
    public Text text;
    private float timePassed;
    private bool redFirstHalf;
    private bool newData;

    void Start()
    {
        ThreadStart t1 = new ThreadStart((new ThreadTestClass("thread eins")).ThreadMethod);
        new Thread(t1).Start();
        ThreadStart t2 = new ThreadStart((new ThreadTestClass("thread zwei")).ThreadMethod);
        new Thread(t2).Start();
        devices = Microphone.devices;
        print(devices[0]);
        freqAnalyzer = new FrequencyAnalyzer(22050, 44100);
    }

    public void record()
    {
        clip = Microphone.Start(devices[0], true, 1, 44100);
    }

    public void playClicked()
    {
        isProcessing = !isProcessing;
    }

    void Update()
    {
        int pos = Microphone.GetPosition(devices[0]);
        // Once the write position passes the midpoint, the first half is complete; the flag makes
        // each half be read only once per loop.
        if (pos > 22050 && !redFirstHalf)
        {
            //accessing a chosen part of the buffer
            clip.GetData(data, 0);
            
            newData = true;

            redFirstHalf = true;
        }
        else if (pos < 22050 && redFirstHalf)
        {
            // After the position wraps back to the start, the second half, beginning at sample
            // 22050, is complete.
            clip.GetData(data, 22050);

            newData = true;

            redFirstHalf = false;
        }

        else
        {
            newData = false;
        }

        print("newData: " + newData);


      
        if (newData)
        {   

          
            freqAnalyzer.setBuffer(data);
            SortedDictionary<double, NoteSpectrum> errorForSpectras = freqAnalyzer.GetErrorForSpectras();



            if (errorForSpectras == null)
            {
                return;
            }


            

            // Keys are errors sorted ascending, so First is the best match; its note is shown only
            // when the runner-up error is more than 1 higher, e.g. 2.0 and 3.5 give 1.5.
            if (errorForSpectras.Count > 1)
            {

                var highestNote = FrequencyAnalyzerProcess.determineNoteFromInterval(errorForSpectras.First().Value.getNotes().First());
                var nextError = errorForSpectras.Skip(1).First().Key - errorForSpectras.First().Key;
                if (nextError > 1)
                {
                    text.text = "Note: " + highestNote + " with Error: " + nextError;


                }
            }
            else
            {
                var highestNote = FrequencyAnalyzerProcess.determineNoteFromInterval(errorForSpectras.First().Value.getNotes().First());
                text.text = "Note: " + highestNote + " with Error: solo spectra";
            }
        }
    }
}
