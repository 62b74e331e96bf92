/*
 * Moves the player character each physics step through a CharacterController and drives its
 * animator from the same input. Note events from the shared EventManager set a flute-playing
 * animator flag for a while. Awake caches the controller before FixedUpdate uses it. Start
 * subscribes the note handler and OnDestroy unsubscribes that same handler. Each FixedUpdate makes
 * two Move calls: first the input step, then a separate downward gravity step.
 */
using System.Collections;
using UnityEngine;

public class BralaniaController : MonoBehaviour
{
	public float speed = 2.0f;

    private float gravity = 3.1416f;
    
    private Vector3 movement;
    private CharacterController character;

    public Animator characterAnimator;


    void Start()
    {
        EventManager.Instance().RegisterForNoteEvent(OnNoteEvent);
    }

    private void OnNoteEvent(NoteEvent.Note note)
    {
        // Each note holds the flag for 1 s; a newer note stops the earlier reset.
        StopAllCoroutines();
        StartCoroutine(setPlayingAndReset(1.0f));
    }

    void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnNoteEvent);
    }

    /// <summary>
    /// Sets PlayFlute, waits waitTime seconds in scaled time, then clears it; because OnNoteEvent
    /// restarts this right away, the bool stays true across rapid notes.
    /// </summary>
    IEnumerator setPlayingAndReset(float waitTime)
    {
        characterAnimator.SetBool("PlayFlute", true);
        yield return new WaitForSeconds(waitTime);
        characterAnimator.SetBool("PlayFlute", false);

    }

    void Awake()
    {
        character = GetComponent<CharacterController>();
    }

    void FixedUpdate()
    {
            // Getting input
            var vertical = Input.GetAxis("Vertical");
            var horizontal = Input.GetAxis("Horizontal");
            
            // Calculating move direction
            movement.Set(horizontal, 0f, vertical);
            
            // Logic
            movement = Quaternion.Euler(0.0f, -45.0f, 0.0f) * movement;
            // The input is first turned -45 degrees about Y, then normalized so diagonals are not
            // faster, then scaled; e.g. full diagonal input gives length 2.0 times the physics
            // step. A zero vector stays zero, because Unity's normalized returns zero for it.
            movement = movement.normalized * speed * Time.deltaTime;
            
            // Applying move
            character.Move(movement);

            // Facing only changes while moving, so the character keeps its last rotation when
            // input stops; the same 45 degrees is taken off to match the turned movement.
            if (movement.magnitude > 0.01f)
            {
                float angle = MusicInterface.VectorAngle(vertical, horizontal)-45.0f;
                print(angle);
                transform.rotation = Quaternion.Euler(0.0f, angle, 0.0f);
            }

            // Apply gravity to our character, without the horizontal step again
            movement.Set(0f, -gravity * Time.deltaTime, 0f);

            // Applying movement
            character.Move(movement);

            // The animator gets the raw axis values, not the turned and scaled movement.
            characterAnimator.SetFloat("Velocity_X", horizontal);
            characterAnimator.SetFloat("Velocity_Y", vertical);
    }
}
