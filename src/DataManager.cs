/*
 * Keeps one DataManager-tagged object alive across scene loads and shows the intro screen in
 * Start.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    private bool firstTimeLoaded = true;
    public GameObject introScreen;
    void Start()
    {
        if (firstTimeLoaded)
        {
            introScreen.SetActive(true);
        }
    }

    private void Awake()
    {
        // A count above one means another tagged object already exists, so this one removes
        // itself.
        if (GameObject.FindGameObjectsWithTag("DataManager").Length > 1)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

}
