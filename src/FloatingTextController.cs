/*
 * Spawns UI prefabs loaded from Resources under the scene object named Canvas, placing each one at
 * the screen point of a world location. Instance creates one shared controller on first use and
 * keeps returning it. Initialize finds the canvas and loads each prefab only while its field is
 * still empty. It must have run before any Create method uses those fields.
 */
using UnityEngine;

public class FloatingTextController : MonoBehaviour
{
    FloatingText popupText;
    IntervalTextMessage intervalMessage;
    GraphicInterval interval;

    GameObject canvas;
    SheetDisplay sheetDisplay;

    static FloatingTextController singleton;

    public static FloatingTextController Instance()
    {
        if (singleton != null)
        {
            return singleton;
        }

        singleton = new FloatingTextController();
        return singleton;
    }

    public FloatingTextController()
    {
        Initialize();
    }

    public void Initialize()
    {
        // This is looked up by name on every Initialize call, so the scene needs an object called
        // "Canvas".
        canvas = GameObject.Find("Canvas");

        if (!popupText) {
            popupText = Resources.Load<FloatingText>("prefabs/FloatingTextMessage");
        }

        if (!interval) {
            interval = Resources.Load<GraphicInterval>("Prefabs/UI/IntervalRingDisplay");
        }
        if (!intervalMessage) {
            intervalMessage = Resources.Load<IntervalTextMessage>("Prefabs/UI/TextMessage");
        }

        if (!sheetDisplay) {
            sheetDisplay = Resources.Load<SheetDisplay>("Prefabs/UI/SheetDisplay");
        }
    }


    public void CreateFloatingText(string text, Vector3 location)
    {
        FloatingText instance = Instantiate(popupText);
        Vector2 screenPosition = Camera.main.WorldToScreenPoint(location);
        // Passing false keeps the prefab's local layout instead of preserving its world position;
        // the screen position is set on the next line.
        instance.transform.SetParent(canvas.transform, false);
        instance.transform.position = screenPosition;

        // The FloatingText keeps the world location so that its own Update can keep following it
        // as the camera moves.
        instance.CreateText(text, location);
    }

    public IntervalTextMessage CreateTextMessage(string text, Vector3 location)
    {
        IntervalTextMessage instance = Instantiate(intervalMessage);
        Vector2 screenPosition = Camera.main.WorldToScreenPoint(location);
        instance.transform.SetParent(canvas.transform, false);
        instance.transform.position = screenPosition;
        instance.CreateText(text, location);

        // The instance is returned so the caller can later call FadeOut on it.
        return instance;
    }
    public SheetDisplay CreateSheetDisplay(Vector3 location) {
        SheetDisplay instance = Instantiate(sheetDisplay);
        Vector2 screenPosition = Camera.main.WorldToScreenPoint(location);
        instance.transform.SetParent(canvas.transform, false);
        instance.transform.position = screenPosition;

        // No text is set here; the caller fills in the notes through the returned SheetDisplay.
        return instance;
    }

    //start - start note of interval, end - end note of interval, transform - move GUI object where tranform moves.
    public void CreateIntervalDisplay(NoteEvent.Note start, NoteEvent.Note end, Transform transform)
    {
        GraphicInterval instance = Instantiate(interval);
        instance.transform.SetParent(canvas.transform, false);
        instance.SetInterval(start, end, transform);
    }

}
