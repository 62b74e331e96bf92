/*
 * Types out intro dialogue from a JSON text asset one letter at a time, with a looping typing
 * sound, and advances with Submit. The dialogue is grouped into textPairs, each holding several
 * lines. Submit while typing shows the whole current text at once. Submit after typing appends the
 * next line of the same pair, or after a pair's last line starts a fresh page with the next pair.
 * After the last pair the object fades out and destroys itself.
 */
using UnityEngine;
using TMPro;

using UnityEngine.Events;

public class IntroScreen : MonoBehaviour
{
    bool currentlyWritingDialogue;
    string currentText;
    float timePassed;
    /// <summary>
    /// Seconds per letter: at 60 frames per second the counter passes 0.025 every second frame, so
    /// about 30 letters appear per second.
    /// </summary>
    float timePerLetter = 0.025f;
    int currentLetterIndex;

    AudioSource audioSource;

    int introTextIndex;
    int introTextPartIndex;

    public TextMeshProUGUI dialogueText;
    IntroText introText;

    public TextAsset introTextAsset;

    public AudioSource introMusic;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        introText = JsonUtility.FromJson<IntroText>(introTextAsset.text);
        StartIntro();
    }

    public void StartIntro() {
        introTextIndex = 0;
        introTextPartIndex = 0;

        // This needs at least one pair holding at least one line.
        currentText = introText.textPairs[0].dialogues[0];

        currentlyWritingDialogue = true;

        if (introMusic != null) {
            StartCoroutine(AudioUtils.FadeIn(introMusic, 4f));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Submit") && !currentlyWritingDialogue) {
            TriggerNewDialogue();
        } else if (currentlyWritingDialogue) {

            if (Input.GetButtonDown("Submit")) {
                dialogueText.text = currentText;
                currentlyWritingDialogue = false;
                // SetNewTextPart keeps this index, so an appended line is typed on from the end of
                // the text already shown.
                currentLetterIndex = currentText.Length;
                StartCoroutine(AudioUtils.FadeOut(audioSource, 0.2f));
            } else {
                if (!audioSource.isPlaying) {
                    audioSource.Play();
                }

                timePassed += Time.deltaTime;
                if (timePassed > timePerLetter) {
                    timePassed = 0f;
                    currentLetterIndex++;
                    dialogueText.text = currentText.Substring(0, currentLetterIndex);
                }

                if (currentLetterIndex >= currentText.Length) {
                    currentlyWritingDialogue = false;
                    StartCoroutine(AudioUtils.FadeOut(audioSource, 0.2f));
                }
            }
        }
    }

    void SetNewDialogue(string dialogue) {
        currentText = dialogue;
        dialogueText.text = "";

        currentlyWritingDialogue = true;
        currentLetterIndex = 0;
    }

    void SetNewTextPart(string dialogue) {
        // Earlier lines stay on screen, and typing resumes at currentLetterIndex, so only the new
        // line is revealed letter by letter.
        currentText = currentText + "\n" + dialogue;

        currentlyWritingDialogue = true;
    }


    void TriggerNewDialogue() {

        if (introTextPartIndex < introText.textPairs[introTextIndex].dialogues.Length-1) {
            introTextPartIndex++;
            SetNewTextPart(introText.textPairs[introTextIndex].dialogues[introTextPartIndex]);
            return;
        }

        if (introTextIndex < introText.textPairs.Length-1) {
            introTextIndex++;
            introTextPartIndex = 0;
            SetNewDialogue(introText.textPairs[introTextIndex].dialogues[introTextPartIndex]);
        } else {
            EndIntro();
        }

    }

    void EndIntro() {
        GetComponent<Animator>().SetTrigger("FadeOut");
        if (introMusic != null) {
            StartCoroutine(AudioUtils.FadeOut(introMusic, 3f));
        }
        StartCoroutine(AudioUtils.FadeOut(audioSource, 0.2f));
        // The object is destroyed after 3 s, the same span as the music fade-out.
        Destroy(gameObject, 3f);
    }

    [System.Serializable]
    public class IntroText {
        public IntroTextParts[] textPairs;
        [System.Serializable]
        public class IntroTextParts {
            public string[] dialogues;
        }
    }
}
