/*
 * Plays a list of animator states in order: the first in Start, then the next one on each
 * OnNewIdleStateSignal call.
 */
using UnityEngine;
using UnityEngine.Playables;

public class Lumbo : MonoBehaviour
{
    public Animator raconAnimator;
    public string[] idleStateNames;

    private int currentIdleIndex;
    // Start is called before the first frame update
    void Start()
    {
        if (idleStateNames.Length > 0)
        {
            raconAnimator.Play(idleStateNames[0]);
        }

    }

    public void OnNewIdleStateSignal()
    {
        currentIdleIndex += 1;
        // Past the end, signals change nothing; e.g. with three names, the third signal and later
        // ones play nothing new.
        if (idleStateNames.Length > currentIdleIndex)
        {
            raconAnimator.Play(idleStateNames[currentIdleIndex]);
        }
    }

}
