/*
 * A platform that replays the puzzle's stones as a melody and judges the result. When the player
 * stands in its trigger and presses the start input, the music objects are reset. Once all have
 * stopped moving, each stone plays in turn for its own note length and passes its note to
 * neighbouring music objects, which move by the interval between consecutive stones. If every note
 * matches solution, or moreThanOneSolution is set, the objects are marked solved, the door opens
 * and any music and timeline play. Otherwise the objects reset and a reset event is broadcast
 * under "reset" plus platformID.
 */
using System.Collections;
using UnityEngine;

public class StartSequencePlatform : MonoBehaviour
{
    public GameObject musikInterface;

    public ConnectionSegment[] connectionSegments;
    public MusicStone[] musicStoneList;
    public MusicObject[] musicObjectList;
    public Door door;
    public NoteEvent.Note[] solution;
    private bool sequenceRunning;
    private bool isSolved;
    public AudioClip solutionMusic;
    public AudioClip backgroundMusic;
    public AudioClip solvedSound;
    public AudioClip wrongSolution;
    public StoneHint hint;
    private AudioSource audioSource;

    public string platformID;

    public bool moreThanOneSolution;

    private int TIME_SIGNATURE = 4;
    public int beatsPerMinute = 100;

    public static readonly string RESET_STRING = "reset";

    public UnityEngine.Playables.PlayableDirector playableDirectorSequence;


    private ConnectionLine connectionLine;
    private bool connectionLineAlreadyActive;

    public GameObject startSequenceUIPrefab;
    private GameObject startSequenceUI;

    private bool playerIsNear;

    private IntervalTextMessage startSequenceMessage;
    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        connectionLine = GetComponent<ConnectionLine>();
        
        GameObject cnvs = GameObject.FindGameObjectWithTag("Canvas");
        startSequenceUI = Instantiate(startSequenceUIPrefab);
        // Passing false keeps the prefab's UI layout rather than its world position when it is
        // reparented under the Canvas.
        startSequenceUI.transform.SetParent(cnvs.transform, false);
        startSequenceUI.SetActive(false);
    }

    /// <summary>
    /// Any collider entering the trigger counts as the player.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        connectionLine.SetActive(true);
        startSequenceUI.SetActive(true);
        playerIsNear = true;
    }

    private void OnTriggerExit(Collider other)
    {
        // While isSolved is set, the connection line stays lit after the player leaves.
        if (!isSolved)
        {
            connectionLine.SetActive(false);
        }

        startSequenceUI.SetActive(false);
        playerIsNear = false;
    }

    private void OnTriggerStay(Collider other)
    {
    }

    private IEnumerator WaitAndStartSequence()
    {
        foreach (ConnectionSegment cs in connectionSegments)
        {
            cs.SetActive(false);
        }

        bool isMusicObjectMoving = true;

        // Polls every 0.1 s until no music object is moving, so the stones play only after the
        // resets started in Update have carried every object back.
        while (isMusicObjectMoving)
        {
            yield return new WaitForSeconds(0.1f);
            isMusicObjectMoving = false;
            foreach (MusicObject mo in musicObjectList)
            {
                if (mo.GetIsMoving())
                {
                    isMusicObjectMoving = true;
                }
            }
        }

        TriggerMusicStones();
    }

    private void ResetMusicObjects()
    {
        foreach (MusicObject mo in musicObjectList)
        {
            mo.reset();
        }
    }

    private void TriggerMusicStones()
    {
        StartCoroutine(PlayStoneNotes(60f / beatsPerMinute));

        if (hint != null)
        {
            // Animation speed in beats per second, for example about 1.67 at 100 BPM.
            hint.StartAnimation(beatsPerMinute/60f);
        }
    }


    private IEnumerator PlayStoneNotes(float waitTime)
    {
        lockStones(true);
        EventManager.Instance().TriggerStoneNoteEvent(RESET_STRING + platformID,0);

        if (musikInterface != null)
            musikInterface.SetActive(false);

        yield return new WaitForSeconds(60f / beatsPerMinute);
        int musicObjectIndex = 0;
        // Assumed solved until a stone's note differs from solution at the same index.
        isSolved = true;

        if (backgroundMusic != null)
        {
            audioSource.clip = backgroundMusic;
            audioSource.Play();
        }

        foreach (MusicStone ms in musicStoneList)
        {
            // waitTime is one beat, and the division runs first. At 100 BPM (0.6 s), a stone whose
            // beat has integer value 8 lasts 0.6 / 8 × 4 = 0.3 s, or 0.45 s if dotted, and stays
            // lit for half of that.
            float time = waitTime / (int) ms.beat * TIME_SIGNATURE;

            if (ms.isBeatDotted)
            {
                time = time * 1.5f;
            }
            ms.HightlighStone((time / 2.0f));
            NoteEvent.Note noteOfStone = ms.PlayNote(beatsPerMinute);

            // Without moreThanOneSolution, solution needs an entry for each stone.
            if (!moreThanOneSolution && noteOfStone != solution[musicObjectIndex])
            {
                isSolved = false;
            }

            // Stone k's note goes to objects k − 1 and k, so each object gets two consecutive
            // notes and moves by their interval. With three stones and two objects, object 0 gets
            // notes 0 and 1, and object 1 gets notes 1 and 2.
            if (musicObjectIndex == 0)
            {
                musicObjectList[musicObjectIndex].triggerNote(noteOfStone);
            } else {
                musicObjectList[musicObjectIndex - 1].triggerNote(noteOfStone);
                if (musicObjectIndex < musicObjectList.Length)
                {
                    musicObjectList[musicObjectIndex].triggerNote(noteOfStone);
                }
            }

            // One connection segment lights per stone played, as far as segments exist.
            if (connectionSegments.Length > musicObjectIndex)
            {
                connectionSegments[musicObjectIndex].SetActive(true);
            }

            musicObjectIndex++;
            yield return new WaitForSeconds(time);
        }

        if (musikInterface != null)
            musikInterface.SetActive(true);

        // Input is unlocked before the result sounds; sequenceRunning stays set until the result
        // is handled, so Update cannot start another run over it.
        lockStones(false);

        if (isSolved)
        {
            yield return new WaitForSeconds(1.0f);
            audioSource.clip = solvedSound;
            audioSource.Play();
            yield return new WaitForSeconds(2.0f);
            TriggerLevelSolved();
        } else
        {
            yield return new WaitForSeconds(1.0f);
            audioSource.clip = wrongSolution;
            audioSource.Play();
            yield return new WaitForSeconds(2.0f);
            // After a wrong run the objects start returning, the segments go dark and the stones
            // receive the reset event again.
            ResetMusicObjects();

            foreach (ConnectionSegment cs in connectionSegments)
            {
                cs.SetActive(false);
            }

            EventManager.Instance().TriggerStoneNoteEvent(RESET_STRING + platformID, 0);
        }

        sequenceRunning = false;
        // The start prompt reappears only if the player is still in the trigger.
        startSequenceUI.SetActive(playerIsNear);
    }

    private void TriggerLevelSolved()
    {
        foreach (MusicObject mo in musicObjectList)
        {
            mo.markAsSolved();
        }

        if (door != null)
        {
            door.openDoor();
        }

        if (solutionMusic != null)
        {
            audioSource.Stop();
            audioSource.clip = solutionMusic;
            audioSource.Play();
        }

        if (playableDirectorSequence != null)
        {
            playableDirectorSequence.Play();
        }
    }
    private void lockStones(bool locked)
    {
        foreach (MusicStone ms in musicStoneList)
        {
            ms.setLock(locked);
        }
    }

    void Update()
    {
        if (!sequenceRunning)
        {
            if (playerIsNear)
            {
                // Keeps the prompt 2.5 units above the platform in screen space while the player
                // is near.
                startSequenceUI.transform.position = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, transform.position.y + 2.5f, transform.position.z));
                if (Input.GetKeyDown("joystick button 2") || Input.GetKeyDown(KeyCode.LeftControl))
                {
                    sequenceRunning = true;
                    startSequenceUI.SetActive(false);
                    ResetMusicObjects();
                    StartCoroutine(WaitAndStartSequence());

                }
            }
        }
    }
}
