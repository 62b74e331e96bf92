using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float speed = 5.0f;
    private float gravity = 20.0f;

    private Vector3 movement;

    private CharacterController character;
    public Animator characterAnimator;

    private void Start()
    {
        EventManager.Instance().RegisterForNoteEvent(OnNoteEvent);
    }

    private void OnNoteEvent(NoteEvent.Note note)
    {
        // Each note holds the flute animation for 1 s. Overlapping notes start separate
        // coroutines, and the first to finish clears the flag.
        StartCoroutine(setPlayingAndReset(1.0f));
    }

    System.Collections.IEnumerator setPlayingAndReset(float waitTime)
    {
        characterAnimator.SetBool("PlayFlute", true);
        yield return new WaitForSeconds(waitTime);
        characterAnimator.SetBool("PlayFlute", false);
    }


    private void Awake()
    {
        character = GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void FixedUpdate()
    {

        float vertical = Input.GetAxis("Vertical");
        float horizontal = Input.GetAxis("Horizontal");
        movement.Set(horizontal, 0, vertical);

        // Input is turned -45° around Y to match the diagonal camera, so pushing up walks away
        // from the camera.
        movement = Quaternion.Euler(0, -45, 0) * movement;

        // Normalizing gives diagonal input the same speed as straight input, and it turns zero
        // input into zero movement.
        movement = movement.normalized * speed * Time.deltaTime;
        character.Move(movement);

        // Gravity is added to the vector that was already moved, so the second Move repeats the
        // horizontal step together with the fall.
        movement.y -= gravity * Time.deltaTime;
        character.Move(movement);

        characterAnimator.SetFloat("Velocity_X", horizontal);
        characterAnimator.SetFloat("Velocity_Y", vertical);
    }
}
