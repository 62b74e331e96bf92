/*
 * Holds one process-wide pair of UnityEvents behind a lazily created singleton: one event for
 * plain notes and one for notes tagged with a string id. Instance creates the object on its first
 * call. The register, unregister and trigger methods all go through the static instance, so
 * listeners from any object meet on the same events. A listener is removed by passing the same
 * delegate it was added with, as the components here do in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;
public class EventManager
{

    // Code based on Singleton-Pattern
    private static EventManager eventManager;

    private NoteEvent noteEvent;
    private StoneNoteEvent stoneNoteEvent;

    /// <summary>
    /// Private, so Instance is the only way to get an object.
    /// </summary>
    private EventManager() {
        noteEvent = new NoteEvent();
        stoneNoteEvent = new StoneNoteEvent();
    }

    public static EventManager Instance()
    {
        if (eventManager == null)
        {
            eventManager = new EventManager();
            return eventManager;
        }
        else {
            return eventManager;
        }
    }
    /// <summary>
    /// Uses the static field rather than this; once Instance has run, both name the same object.
    /// </summary>
    public void RegisterForNoteEvent(UnityAction<NoteEvent.Note> listener)
    {
        eventManager.noteEvent.AddListener(listener);
    }

    public void UnRegisterForNoteEvent(UnityAction<NoteEvent.Note> listener)
    {
        eventManager.noteEvent.RemoveListener(listener);
    }


    public void RegisterForStoneNoteEvent(UnityAction<string, NoteEvent.Note> listener)
    { 

        eventManager.stoneNoteEvent.AddListener(listener);
    }

    public void UnregisterForStoneNoteEvent(UnityAction<string, NoteEvent.Note> listener)
    {
        eventManager.stoneNoteEvent.RemoveListener(listener);
    }

    public void TriggerStoneNoteEvent(string id, NoteEvent.Note note) {
        if (eventManager.stoneNoteEvent != null) 
        {
            // Calls every registered listener synchronously with the stone id and note before
            // returning.
            eventManager.stoneNoteEvent.Invoke(id, note);
        }
    }

    public void TriggerNoteEvent(NoteEvent.Note note)
    {
        if (eventManager.noteEvent != null)
        {
            // Listeners run before the log line is written.
            eventManager.noteEvent.Invoke(note);
            Debug.Log("Note: " + note + " was played!");
        }
    }
}
