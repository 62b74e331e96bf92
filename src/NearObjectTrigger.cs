using UnityEngine;

public class NearObjectTrigger : MonoBehaviour
{

    // reference to the actual object that should be triggered (the difference is that this object is a mouse behaviour
    // whereas the other object has an IPlayerDetector interface
    public MonoBehaviour objectToTrigger;
    private IPlayerDetector iObjectToTrigger;

    void Start()
    {
        // objectToTrigger must implement IPlayerDetector; otherwise iObjectToTrigger stays null
        // and both trigger handlers throw.
        if (objectToTrigger is IPlayerDetector)
        {
            // sets the IPlayerDetector object
            iObjectToTrigger = (IPlayerDetector)objectToTrigger;
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Any collider entering or leaving counts as the player here.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // calls the respective IPlayerDetector method (such that the other object is aware that the player is near now)
        iObjectToTrigger.SetPlayerNearObject(true);
    }

    void OnTriggerExit(Collider other)
    {
        // calls the respective IPlayerDetector method (such that the other object is aware that the player is not near anymore)
        iObjectToTrigger.SetPlayerNearObject(false);
    }
}
