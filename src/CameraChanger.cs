using UnityEngine;

public class CameraChanger : MonoBehaviour
{

    public Camera camera;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other) {
        // Switches cameras only once, because the entering camera becomes Camera.main.
        if (!Camera.main.Equals(camera)) {
            camera.gameObject.SetActive(true);
            Camera.main.gameObject.SetActive(false);
        }
    }
}
