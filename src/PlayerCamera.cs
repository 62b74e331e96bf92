/*
 * Follows the player at the offset measured in Start, nudged by the right stick. In sequence mode
 * it eases toward a fixed spot instead. MoveToPosition switches to sequence mode.
 * ResetCameraToPlayer returns to the player at once, while EndSequenceMode waits 1.5 s, letting
 * the slower sequence smoothing drift toward the player first.
 */
using System.Collections;
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
    public Transform playerTransform;
    Vector3 cameraOffset;


    public bool fixedCamera;

    Quaternion cameraRotation;
    Quaternion currentRotation;


    [Range(0.01f, 1.0f)]
    public float smoothFactor = 0.5f;
    public float freeCameraMovingDistance = 1.0f;
    public float rotationFactor = 2.0f;

    bool cameraInSequenceMode;
    Vector3 sequenceCameraPosition;

    // Start is called before the first frame update
    void Start()
    {
        if (!fixedCamera)
        {
            cameraOffset = transform.position - playerTransform.position;
        }
        cameraRotation = new Quaternion(transform.rotation.x, transform.rotation.y, transform.rotation.z, transform.rotation.w);
    }

    // Update is called once per frame
    void LateUpdate()
    {

        float vertical = Input.GetAxis("Vertical Right");
        float horizontal = Input.GetAxis("Horizontal Right");

        if (!fixedCamera)
        {
            // 0.707 is about sin 45°, so horizontal stick input moves the camera along the x/z
            // diagonal, and vertical input raises or lowers it by up to one unit.
            Vector3 newCameraPostion = playerTransform.position + cameraOffset + new Vector3(0.707f * horizontal, vertical * 1f, 0.707f * horizontal);
            // With the default smoothFactor of 0.5, the interpolation factor is 0.125 per frame;
            // sequence mode divides by 20 instead (0.025), so it eases more slowly.
            transform.position = Vector3.Slerp(transform.position, newCameraPostion, smoothFactor / 4);
        }
        else
        {
            if (cameraInSequenceMode)
            {
                Vector3 newSequenceCameraPostion = sequenceCameraPosition + new Vector3(0.707f * horizontal, vertical * 1f, 0.707f * horizontal);
                transform.position = Vector3.Slerp(transform.position, newSequenceCameraPostion, smoothFactor / 20);
            }
        }
    }

    public void MoveToPosition(Vector3 position)
    {
        // A pending return to the player would end this new sequence.
        StopAllCoroutines();
        fixedCamera = true;
        sequenceCameraPosition = cameraOffset + position;

        cameraInSequenceMode = true;
    }

    public void EndSequenceMode()
    {
        StartCoroutine(SmoothlyResetCamera());
    }

    public void ResetCameraToPlayer()
    {
        sequenceCameraPosition = playerTransform.position + cameraOffset;
        fixedCamera = false;
        cameraInSequenceMode = false;
    }

    IEnumerator SmoothlyResetCamera()
    {
        sequenceCameraPosition = playerTransform.position + cameraOffset;

        yield return new WaitForSeconds(1.5f);
        fixedCamera = false;
        cameraInSequenceMode = false;
    }
}
