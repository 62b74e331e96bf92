/*
 * Restarts the named animation from its beginning at a caller-given speed, such as a tempo in
 * beats per second.
 */
using UnityEngine;

public class StoneHint : MonoBehaviour
{

    private Animator animator;
    public string animationName;
	// Use this for initialization
	void Start () {
        animator = GetComponent<Animator>();
	}

    public void StartAnimation(float speed)
    {
        animator.speed = speed;
        animator.Play(animationName, -1, 0f);
    }

}
