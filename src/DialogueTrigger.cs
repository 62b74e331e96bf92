/*
 * Starts its dialogue asset on the panel tagged DialoguePanel, either through TriggerDialog or
 * whenever any collider enters its trigger; the panel is looked up once in Start.
 */
using UnityEngine;
using TMPro;

public class DialogueTrigger : MonoBehaviour
{

    public TextAsset dialogueSequenz;
    DialogPanel dialogPanel;
    // Start is called before the first frame update
    void Start()
    {
        dialogPanel = GameObject.FindWithTag("DialoguePanel").GetComponent<DialogPanel>();
    }

    public void TriggerDialog()
    {
        dialogPanel.StartDialogueSequenz(dialogueSequenz);
    }

    void OnTriggerEnter(Collider other)
    {
        TriggerDialog();
    }
}
