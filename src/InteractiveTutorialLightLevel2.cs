using UnityEngine;

//The interactive tutorial first prompts the player to play a note.
//If the player responds in ways of standing on the lightpillar and playing music, the light responds with new text attached accordingly.
public class InteractiveTutorialLightLevel2 : MonoBehaviour, IPlayerDetector
{

    private bool playerNearMusicStone;

    public GameObject[] tutorialText;

    private bool isInStage2;
    private int stageCounter;

    public NoteEvent.Note[] solution;
    NoteEvent.Note[] playedStoneNotes = new NoteEvent.Note[2];
    

    // Start is called before the first frame update
    void Start()
    {
        EventManager.Instance().RegisterForNoteEvent(OnNoteEvent);
        EventManager.Instance().RegisterForStoneNoteEvent(OnStoneNoteEvent);
        stageCounter = 0;   
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnNoteEvent);
        EventManager.Instance().UnregisterForStoneNoteEvent(OnStoneNoteEvent);
    }
     

    public void OnStoneNoteEvent(string id,NoteEvent.Note note){
        // The last character of id is read as a digit for a 1-based surface, so "…1" maps to slot
        // 0. Only slots 0 and 1 exist.
        int surface = int.Parse(id.Substring(id.Length-1, 1)) -1;
        playedStoneNotes[surface] = note;

        // The solution is checked only when the last surface is played, so the stones are expected
        // in order.
        if(surface == solution.Length-1){
            CheckRightSolution();
        }
    }

    void CheckRightSolution(){
        bool correctSolution = true;
        int count = 0;
            // Every slot is compared with the solution at the same position; solution needs at
            // least two entries.
            foreach(NoteEvent.Note note in playedStoneNotes){
                if(note == solution[count]){
                    count ++;
                }
                else{
                    correctSolution = false;
                    break;
                }
            }
            if(correctSolution){
                tutorialText[tutorialText.Length-1].SetActive(false);
                // Solving hides the last text and removes this whole object, which stops any
                // further stages.
                Destroy(this.gameObject);
            }
    }

    public void OnNoteEvent(NoteEvent.Note note)
    {
        // Only after the player has moved, when near the music stone and played a note
        if (playerNearMusicStone)
        {
            TriggerNextTutorialStage();
        }
    }

    private void TriggerNextTutorialStage()
    {
        // Moves forward one text per note and stops at the last one; the last text stays shown
        // until the puzzle is solved.
        if(stageCounter < tutorialText.Length - 1){
          tutorialText[stageCounter].SetActive(false);
          stageCounter ++;
          tutorialText[stageCounter].SetActive(true);
          GetComponent<Animator>().SetTrigger("TriggerAnimationPhase");
        }
    }

    public void SetPlayerNearObject(bool isPlayerNear)
    {
        playerNearMusicStone = isPlayerNear;
    }

    public void OnEnable()
    {
    }

    public void OnDisable()
    {
    }
}
