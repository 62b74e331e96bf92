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
        // Each note holds the flute animation for 1 s; a newer note stops the earlier reset.
        StopAllCoroutines();
        StartCoroutine(setPlayingAndReset(1.0f));
    }

    private void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(OnNoteEvent);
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

        // The second Move is the fall alone, so the horizontal step is taken once.
        movement.Set(0, -gravity * Time.deltaTime, 0);
        character.Move(movement);

        characterAnimator.SetFloat("Velocity_X", horizontal);
        characterAnimator.SetFloat("Velocity_Y", vertical);
    }
}
