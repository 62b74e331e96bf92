using UnityEngine;

public class FixedCameraSpot : MonoBehaviour
{

    public Transform cameraPosition;

    PlayerCamera playerCamera;

    // Start is called before the first frame update
    void Start()
    {
        playerCamera = GameObject.FindWithTag("MainCamera").GetComponent<PlayerCamera>();
    }

    void OnTriggerEnter(Collider other)
    {
        // Any collider entering the trigger moves the camera here, not only the player's.
        playerCamera.MoveToPosition(cameraPosition.position);
    }

    void OnTriggerExit(Collider other)
    {
        // Leaving the trigger snaps the camera back to following the player, with no 1.5 s delay.
        playerCamera.ResetCameraToPlayer();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
