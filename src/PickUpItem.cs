using UnityEngine;
using UnityEngine.Serialization;

public class PickUpItem : MonoBehaviour
{
    private AudioSource audioSource;
    public MeshRenderer meshRenderer;
    private bool isPickedUp;
    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        // Taken once; it only waits for its sound before it goes.
        if (isPickedUp)
        {
            return;
        }
        isPickedUp = true;
        // Throws if no object with this tag or component exists.
        var canvasUI = GameObject.FindGameObjectWithTag("CollectableManager").GetComponent<FadingScreen>();
        canvasUI.AddCollectable();
        // Hides the visible mesh at once while the pickup sound plays, then the whole object goes
        // after 3 seconds.
        Destroy(meshRenderer.gameObject);
        audioSource.Play();
        Destroy(this.gameObject, 3);
    }
}
