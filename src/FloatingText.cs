using UnityEngine.UI;

using UnityEngine;

public class FloatingText : MonoBehaviour
{

    public Animator animator;

    private Text messageText;
    private Vector3 position;

    private void OnEnable()
    {

        messageText = animator.GetComponent<Text>();
        // A new instance's animator has not run yet; updating it by no time puts it in its clip.
        animator.Update(0f);
        AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
        Debug.Log(clipInfo.Length);
        // The object removes itself after the length of the first clip on layer 0.
        Destroy(gameObject, clipInfo[0].clip.length);
    }

    public void CreateText(string text, Vector3 position)
    {
        messageText.text = text;
        this.position = position;
    }

    /// <summary>
    /// Follows a fixed world point through the camera each frame, so the text stays over that spot
    /// as the camera moves.
    /// </summary>
    void Update()
    {
        Vector2 screen = Camera.main.WorldToScreenPoint(position);
        transform.position = screen;
    }
}
