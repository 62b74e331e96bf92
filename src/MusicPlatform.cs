/*
 * A platform that moves vertically by 1.5 units per interval step, keeping a step count between
 * bottomRange and topRange relative to its start. TriggerMusicEvent sets a new target and starts a
 * looping sound. Update glides toward the target at 1.5 units per second, reporting isMoving. On
 * arrival it stops the sound and, if the move was clamped at a range limit, sends the platform
 * back to its start.
 */
using System.Collections;
using UnityEngine;

public class MusicPlatform : MusicObject
{
    private const float MOVE_SPEED = 1.5f;
    private const float STEP_SIZE = 1.5f;
    private Vector3 targetPosition;

    private Vector3 startPosition;

    public int topRange;
    public int bottomRange;

    /// <summary>
    /// Step count relative to the start position; it is zero at start and after each reset.
    /// </summary>
    private int currentPosition;
    private AudioSource audioSource;

    public int solutionInterval;

    public GameObject blockingCollider;
    


    // Use this for initialization
    void Start()
    {
        base.Start();
        targetPosition = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
        startPosition = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);

        audioSource = this.GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
        if (Vector3.Distance(transform.position, targetPosition) > 0.001f)
        {
            isMoving = true;
            float step = MOVE_SPEED * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, step);
        } else
        {
            if (outOfRangeMovement)
            {
                TriggerOutOfRangeEvent();
            }

            if (audioSource.isPlaying)
            {
                audioSource.Stop();
                audioSource.loop = false;
            }
            outOfRangeMovement = false;

            isMoving = false;
        }
    }

    protected override void TriggerMusicEvent(int interval)
    {
        // Playing the solution interval opens the passage by disabling blockingCollider, and any
        // other interval closes it again.
        if (interval == solutionInterval)
        {
            if (blockingCollider != null)
            {
                blockingCollider.SetActive(false);
            }
        }
        else
        {
            if (blockingCollider != null)
            {
                blockingCollider.SetActive(true);
            }
        }

        if (currentPosition + interval <= topRange && currentPosition + interval >= bottomRange)
        {
            currentPosition += interval;
            // Each interval step moves the target 1.5 units; interval 2 means 3 units up.
            targetPosition.Set(transform.position.x, targetPosition.y + (STEP_SIZE * interval), transform.position.z);
            audioSource.Play();
            audioSource.loop = true;
        }
        else
        {
            // Example: with currentPosition 1, topRange 2 and interval 3, the sum 4 exceeds the
            // range. dif becomes 1, the platform rises 1.5 units to the limit, and Update runs the
            // reset on arrival. Without allowOutOfRangeMovement the interval moves nothing.
            if (allowOutOfRangeMovement)
            {
                int dif = 0;
                if (interval > 0)
                {
                    dif = topRange - currentPosition;
                    currentPosition = topRange;
                }
                else
                {
                    dif = bottomRange - currentPosition;
                    currentPosition = bottomRange;
                }

                outOfRangeMovement = true;
                targetPosition.Set(transform.position.x, targetPosition.y + (STEP_SIZE * dif), transform.position.z);
                audioSource.Play();
                audioSource.loop = true;
            }
        }
    }

    protected override IEnumerator DoReset()
    {
        if (blockingCollider != null)
        {
            blockingCollider.SetActive(true);
        }
        isReseting = true;
        Debug.Log("Current Position: " + currentPosition);
        targetPosition.Set(startPosition.x, startPosition.y, startPosition.z);
        // currentPosition is zeroed only after the return move has finished.
        yield return new WaitUntil(() => !isMoving);
        isReseting = false;
        currentPosition = 0;
    }
}
