using UnityEngine;

using System.Collections;

public class PlayerDisplay : MonoBehaviour
{
    public enum BralaniaAnimationPhase
    {
        Standing,
        WalkingLeft,

        WalkingRight,
        WalkingDown,
        WalkingUp,
        PlayingPanflute
    };

    public Sprite standing;
    public Sprite walking_left;
    public Sprite walking_right;
    public Sprite playing;
    public Sprite back;
    public Animator animator;

    public SpriteRenderer character;
    private bool isPlaying;

    /// <summary>
    /// The note itself is ignored; every note shows the playing sprite.
    /// </summary>
    public void PlayNote(NoteEvent.Note note)
    {
        StopAllCoroutines();
        StartCoroutine(SetPlayingSprite());
    }

    // Start is called before the first frame update
    void Start()
    {
        EventManager.Instance().RegisterForNoteEvent(PlayNote);
    }

    void OnDestroy()
    {
        EventManager.Instance().UnRegisterForNoteEvent(PlayNote);
    }

    public void SetWalking(bool isWalking, bool toTheLeft, bool toTop)
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator SetPlayingSprite()
    {
        isPlaying = true;
        character.sprite = playing;
        // After 0.7 s the sprite is set back to standing; a newer note stops this and starts again.
        yield return new WaitForSeconds(0.7f);
        character.sprite = standing;
        isPlaying = false;

    }
}
