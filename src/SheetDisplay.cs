/*
 * Places two note labels on a staff, each raised 25 units per note step, with the first at x -100
 * and the second at x 0. It destroys itself 2 s after FadeOut.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SheetDisplay : MonoBehaviour
{
    readonly int FIRST_NOTE_X = -100;
    readonly int SECOND_NOTE_X = 0;
    readonly int NOTE_DISTANCE_Y = 25;

    public GameObject firstNote;
    public GameObject secondNote;

    public Image[] sheetBars;

    public void DisplayFirstNote(NoteEvent.Note note) {

        // Lines that needs to be longer.
        if (note.Equals(NoteEvent.Note.C)) {
            sheetBars[0].fillAmount = 0.4f;
        }

        // For example, a note with value 3 sits at y 50, and value 1 sits at y 0.
        int yPosition = ((int)note-1) * NOTE_DISTANCE_Y;
        firstNote.GetComponent<RectTransform>().anchoredPosition = new Vector2(FIRST_NOTE_X, yPosition);
        firstNote.GetComponent<TextMeshProUGUI>().text = note.ToString();

	}

    public void DisplaySecondNote(NoteEvent.Note note) {
        // Lines that needs to be longer.
        if (note.Equals(NoteEvent.Note.C)) {
            sheetBars[0].fillAmount = 0.4f;
            // The second note fills this bar from its right edge, while the first note uses the
            // image's default origin.
            sheetBars[0].fillOrigin = (int)Image.OriginHorizontal.Right;
        }

        int yPosition = ((int)note - 1) * NOTE_DISTANCE_Y;
        secondNote.GetComponent<RectTransform>().anchoredPosition = new Vector2(SECOND_NOTE_X, yPosition);
        secondNote.GetComponent<TextMeshProUGUI>().text = note.ToString();
    }

    public void FadeOut() {
        Destroy(gameObject, 2);
    }    
}
