/*
 * A turning object that rotates about its vertical axis by 45 degrees per interval step, staying
 * between MIN_ROTATION and MAX_ROTATION of its starting yaw. TriggerMusicEvent sets a target yaw
 * while the object is still. Update turns toward it at 90 degrees per second and tracks the yaw in
 * currentRotation rather than reading it back from the transform. A move clamped at a limit sets
 * outOfRangeMovement, so the object rotates back to its start on arrival. A player inside its
 * trigger is carried around during any turn.
 */
using System.Collections;
using UnityEngine;

public class MusicRotator : MusicObject
{
    public float MAX_ROTATION;
    public float MIN_ROTATION;
    /// <summary>
    /// Degrees per second, for both the object's turn and the player carried on it.
    /// </summary>
    private float MOVE_SPEED = 90.0f;
    private float currentRotation;
    private readonly float ROTATION_ANGLE = 45.0f;
    private Vector3 startRotation;
    private Vector3 targetRotation;

    public int solutionIntervall;

    public GameObject blockingCollider;
    


    protected override void TriggerMusicEvent(int interval)
    {
        // Intervals that arrive mid-turn are dropped.
        if (isMoving)
        {
        }
        else
        {
        
            float dif = interval * ROTATION_ANGLE;
            Debug.Log("Rotation ist: " + dif);

            // Either direction of the solution interval counts here, while MusicPlatform needs the
            // exact signed value.
            if (interval == solutionIntervall || interval == -solutionIntervall)
            {
                if (blockingCollider != null)
                {
                    blockingCollider.SetActive(false);
                }
            } else
            {
                if (blockingCollider != null)
                {
                    blockingCollider.SetActive(true);
                }
            }

            // currentRotation is within 0.001 of the target here, since moves are ignored while
            // turning. Example with start yaw 0 and MAX_ROTATION 90: at 45, interval 2 asks for
            // 135, so the target is clamped to 90 and the return to start follows.
            if (currentRotation + dif <= startRotation.y + MAX_ROTATION && currentRotation + dif >= startRotation.y + MIN_ROTATION)
            {
                Debug.Log("CurrentRotation ist ist: " + currentRotation);
                targetRotation.y += dif;
                Debug.Log("Zusammen: " + currentRotation);
            } else
            {
                if (interval > 0)
                {
                    targetRotation.y = startRotation.y + MAX_ROTATION;
                } else
                {
                    targetRotation.y = startRotation.y + MIN_ROTATION;
                }
                outOfRangeMovement = true;
            }

            objectAudioSource.Play();
            objectAudioSource.loop = true;
        }
    }

    void Start()
    {
        base.Start();
        startRotation = transform.rotation.eulerAngles;
        currentRotation = startRotation.y;
        targetRotation = startRotation;
    }

    void Update()
    {
        base.Update();
        // A positive dif means the object must turn negatively. Each frame turns by at most the
        // remaining angle, so the turn never overshoots; an interval of 2 (90 degrees) takes one
        // second.
        float dif = currentRotation - targetRotation.y;
        Debug.Log("Ich rotiere noch um: " + dif + " grad!");


        if (Mathf.Abs(dif) > 0.001f)
        {
            isMoving = true;
            float step = MOVE_SPEED * Time.deltaTime;
            if (step > Mathf.Abs(dif))
            {
                step = Mathf.Abs(dif);
            }

            if (dif < 0)
            {
                transform.Rotate(0.0f, step, 0.0f);
                currentRotation += step;
            } else
            {
                transform.Rotate(0.0f, -step, 0.0f);
                currentRotation -= step;
            }
            
        } else
        {
            if (outOfRangeMovement)
            {
                TriggerOutOfRangeEvent();
            }

            outOfRangeMovement = false;
            isMoving = false;

            if (objectAudioSource.isPlaying)
            {
                objectAudioSource.Stop();
                objectAudioSource.loop = false;
            }
        }
    }

    private float GetRotationDistance(float currentDegree, float targetDegree)
    {
        return currentDegree - targetDegree;
    }

    private void OnTriggerStay(Collider other)
    {
        Debug.Log("OnTriggerStay()");
        if (isMoving)
        {
            GameObject player = other.gameObject;
            CharacterController cc = player.GetComponent<CharacterController>();
            Vector3 playerPos = player.transform.position;
            Vector3 targetPos = transform.position;
            Vector3 playerVector = playerPos - targetPos;

            // Carries a player standing on it around the pivot by the same per-frame angle as the
            // turn, clamped the same way on the last frame.
            float step = MOVE_SPEED * Time.deltaTime;
            if (step > Mathf.Abs(currentRotation - targetRotation.y))
            {
                step = Mathf.Abs(currentRotation - targetRotation.y);
            }
            if (currentRotation - targetRotation.y < 0.0f)
            {
                playerVector = Quaternion.Euler(0.0f, step, 0.0f) * playerVector;
            }
            else
            {
                playerVector = Quaternion.Euler(0.0f, -step, 0.0f) * playerVector;
            }

            // Displacement from the player's current position to the rotated offset around the
            // pivot. The collider's object must carry a CharacterController for Move.
            Vector3 result = playerVector + targetPos - player.transform.position;
            cc.Move(result);
        }
    }

    protected override IEnumerator DoReset()
    {
        if (blockingCollider != null)
        {
            blockingCollider.SetActive(true);
        }
        isReseting = true;
        targetRotation = startRotation;
        // The sound loops during the turn back to start and stops once motion ends.
        objectAudioSource.loop = true;
        objectAudioSource.Play();

        yield return new WaitUntil(() => !isMoving);
        isReseting = false;
        objectAudioSource.Stop();
        objectAudioSource.loop = false;
    }
}
