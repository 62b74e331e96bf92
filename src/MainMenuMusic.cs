using System.Collections;
using UnityEngine;

/// <summary>
/// The main menu's music, on the object named "MainMenuMusic"; it outlives the scene change so it
/// can fade out while the level loads.
/// </summary>
public class MainMenuMusic : MonoBehaviour
{
    private const float FADE_TIME = 1.0f;

    void Awake()
    {
        // A menu scene loaded again brings its own music; the one already kept plays on.
        if (FindObjectsOfType<MainMenuMusic>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public void FadeAndDestroy()
    {
        StartCoroutine(FadeOutAndDestroy());
    }

    private IEnumerator FadeOutAndDestroy()
    {
        yield return AudioUtils.FadeOut(GetComponent<AudioSource>(), FADE_TIME);
        Destroy(gameObject);
    }
}
