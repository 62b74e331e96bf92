using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Lean.Transition;
using Lean.Transition.Method;

// This is a script to create a interval graphic in the UI of the game from one note.
public class GraphicInterval : MonoBehaviour
{
    // This will be the start, end and the image of the line. The arrow
    public GameObject startPoint;
    public GameObject endPoint;
    public GameObject arrowStick;
    public GameObject arrowHead;

    /// <summary>
    /// Eight ring slots, one per note, placed 45° apart around the circle.
    /// </summary>
    public GameObject[] interval_position = new GameObject[8];

    private float timeTillFade = 3.0f;

    // Placemnt values of points
    private const int PIXELS_BETWEEN_POINTS = 40;
    private const int Y_START_PIXEL = -140;

    public Sprite minus_direction_arrow;

    private Transform parentTransform;

    private void OnEnable()
    {
        // The ring destroys itself timeTillFade (3 s) after it is enabled.
        Destroy(gameObject, timeTillFade);
    }

    public void Update() 
    {
        // parentTransform is set only in SetInterval, so that must be called before the first
        // Update.
        Vector2 screen = Camera.main.WorldToScreenPoint(parentTransform.position);
        transform.position = screen;
    }

    public void SetInterval(NoteEvent.Note start, NoteEvent.Note end, Transform objectTransform)
    {
        parentTransform = objectTransform;
        Vector2 screen = Camera.main.WorldToScreenPoint(parentTransform.position);
        transform.position = screen;

        // Get note values
        int startValue = (int)start - 1;
        int endValue = (int)end - 1;

        startPoint.transform.position = new Vector3(interval_position[startValue].transform.position.x, interval_position[startValue].transform.position.y, interval_position[startValue].transform.position.z);
        endPoint.transform.position = new Vector3(interval_position[endValue].transform.position.x, interval_position[endValue].transform.position.y, interval_position[endValue].transform.position.z);

        createCircleArrow(startValue, endValue);
    }

    // Create fill amount with length of about 12 each step from note start to note end.
    private void createCircleArrow(int start, int end)
    {

        Image image = arrowStick.GetComponent<Image>();

        // Check if we need to turn the fill image arround
        if (end - start < 0)
        {
            // For a downward interval the fill starts at the end slot, so the arc still runs
            // clockwise over the same span.
            float angle = -end * 45f;
            arrowStick.transform.Rotate(0, 0, angle);
            arrowHead.GetComponent<Image>().sprite = minus_direction_arrow;
        }
        else
        {
            float angle = -start * 45f;
            arrowStick.transform.Rotate(0, 0, angle);
        }

        // Each step fills one eighth of the circle; start 1 to end 4 gives 3/8 = 0.375.
        image.fillAmount = (1f / 8f) * Mathf.Abs(end - start);
        // The head points at the end slot at 45° per step; slot 2 gives -90°.
        arrowHead.transform.Rotate(0, 0, -(end * 45f));
    }
}
