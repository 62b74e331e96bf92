/*
 * Runs a dialogue sequence loaded from JSON on a UI panel while a timeline waits.
 * StartDialogueSequenz pauses the director, parses the asset and shows the first line. Update then
 * types the text letter by letter, replaying the voice clip whenever it stops. A Submit press
 * during typing shows the whole line at once, and the next press moves on through
 * TriggerNewDialogue. After the last line the panel hides and the timeline resumes.
 * DialogueSequenz and its nested Dialogue are the JsonUtility shapes for the asset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Playables;

public class DialogPanel : MonoBehaviour
{
    private DialogueSequenz diaSeq;
    public TextMeshProUGUI dialogueText, characterName;
    private readonly float timePerLetter = 0.025f;
    public GameObject texts;
    private Image image;
    private int diaIndex;

    private string currentText;
    private bool currentlyWritingDialogue = false;
    private float timePassed;
    private int currentLetterIndex;

    public PlayableDirector directorComponent;

    public AudioClip bralaniaSFX;
    public AudioClip otherSFX;

    public Color bralaniaTextColor;
    public Color otherTextColor;

    private AudioSource audioSource;

    void Start()
    {
        image = GetComponent<Image>();
        image.enabled = false;
        texts.SetActive(false);
        audioSource = GetComponent<AudioSource>();

    }

    public void StartDialogueSequenz(TextAsset dialogueSequenz)
    {
        directorComponent.Pause();
        // JsonUtility fills public fields by name, so the JSON keys must match ID, language and
        // dialogues.
        diaSeq = JsonUtility.FromJson<DialogueSequenz>(dialogueSequenz.text);
        diaIndex = 0;
        // Index 0 is read directly, so the sequence needs at least one dialogue.
        DialogueSequenz.Dialogue dia = diaSeq.GetDialogues()[0];
        image.enabled = true;
        texts.SetActive(true);
        SetDialogue(dia);

    }

    private void SetDialogue(DialogueSequenz.Dialogue dia)
    {
        // Only the exact name "Bralania" gets its own color and sound; every other speaker shares
        // the other style.
        if (dia.characterName == "Bralania")
        {
            characterName.color = bralaniaTextColor;
            dialogueText.color = bralaniaTextColor;
            audioSource.clip = bralaniaSFX;
        }
        else
        {
            characterName.color = otherTextColor;
            dialogueText.color = otherTextColor;
            audioSource.clip = otherSFX;
        }

        characterName.text = dia.GetCharacterName();
        // The text starts empty and Update reveals it; setting currentlyWritingDialogue hands
        // control to the typing branch.
        dialogueText.text = "";

        currentText = dia.GetText();
        currentlyWritingDialogue = true;
        currentLetterIndex = 0;

    }

    private void Update()
    {
        // Submit advances only after the current line is fully shown and a sequence has been
        // loaded.
        if (Input.GetButtonDown("Submit") && !currentlyWritingDialogue && diaSeq != null)
        {
            TriggerNewDialogue();
            return;
        }
        else if(currentlyWritingDialogue)
        {
            if (Input.GetButtonDown("Submit"))
            {
                // A press during typing skips to the full line and starts the fade of the typing
                // sound.
                dialogueText.text = currentText;
                currentlyWritingDialogue = false;
                StartCoroutine(AudioUtils.FadeOut(audioSource, 0.2f));
            }
            else
            {
                if (!audioSource.isPlaying)
                {
                    audioSource.Play();
                }
                timePassed += Time.deltaTime;
                // At most one letter per frame, and timePassed restarts at zero rather than
                // keeping the remainder. E.g. at 60 fps (about 0.0167 s per frame), 0.0167 is not
                // above 0.025 but 0.0333 is, so a letter appears every second frame.
                if (timePassed > timePerLetter)
                {
                    timePassed = 0;
                    currentLetterIndex += 1;
                    dialogueText.text = currentText.Substring(0, currentLetterIndex);
                }

                // Typing ends once the index reaches the text length; then the AudioUtils fade
                // coroutine is started with 0.2.
                if (currentLetterIndex >= currentText.Length)
                {
                    currentlyWritingDialogue = false;
                    StartCoroutine(AudioUtils.FadeOut(audioSource, 0.2f));
                }
            }

            
            
        }
    }

    void TriggerNewDialogue()
    {
        // Moves on while a next entry exists. E.g. with 3 dialogues, indexes 1 and 2 are shown,
        // and the Submit after index 2 closes the panel and resumes the director.
        if (diaIndex < diaSeq.GetDialogues().Length - 1)
        {
            diaIndex++;
            SetDialogue(diaSeq.GetDialogues()[diaIndex]);
        }
        else
        {
            texts.SetActive(false);
            image.enabled = false;
            directorComponent.Resume();
            StartCoroutine(AudioUtils.FadeOut(audioSource, 0.2f));

        }
        

    }
}

/// <summary>
/// Serializable so JsonUtility can fill it; the field names are the JSON keys.
/// </summary>
[System.Serializable]
public class DialogueSequenz
{
    public string ID;
    public string language;
    public Dialogue[] dialogues;

    public string GetID()
    {
        return ID;
    }

    public string GetLanguage()
    {
        return language;
    }

    public Dialogue[] GetDialogues()
    {
        return dialogues;
    }

    /// <summary>
    /// Also Serializable, so JsonUtility can fill each element of dialogues.
    /// </summary>
    [System.Serializable]
    public class Dialogue
    {
        public string characterName;
        public string text;
        public string audiofile;
        public string eventTrigger;
        public string GetText()
        {
            return text;
        }

        public string GetCharacterName()
        {
            return characterName;
        }
    }

    
}
