/*
 * Shows a text label on the canvas that follows a world point every frame. It plays FloatText when
 * the text is set, and on FadeOut it plays a fade clip and destroys itself after 2 seconds.
 */
using UnityEngine.UI;

using UnityEngine;

public class IntervalTextMessage : MonoBehaviour
{

    public Animator animator;

    private Text messageText;
    private Vector3 position;

    private void OnEnable()
    {

        messageText = animator.GetComponent<Text>();
    }

    public void CreateText(string text, Vector3 position)
    {
        messageText.text = text;
        this.position = position;

        animator.Play("FloatText");
    }

    public void FadeOut() {
        animator.Play("FadeAnimation");

        Destroy(gameObject, 2);
    }

    void Update()
    {
        Vector2 screen = Camera.main.WorldToScreenPoint(position);
        transform.position = screen;
    }
}
