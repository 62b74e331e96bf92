/*
 * Moves the PlayerCamera on the MainCamera-tagged object to this object's position when triggered.
 */
using UnityEngine;

public class CameraSequencePosition : MonoBehaviour
{
    public void TriggerCameraSequencePosition() {
        GameObject.FindWithTag("MainCamera").GetComponent<PlayerCamera>().MoveToPosition(transform.position);
    }
}
