using System.Collections;
using UnityEngine;

public static class AudioUtils
{
    /// <summary>
    /// Brings the volume down to silence over the given time, stops the source and gives it its
    /// volume back for the next Play.
    /// </summary>
    public static IEnumerator FadeOut(AudioSource audioSource, float seconds)
    {
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0)
        {
            audioSource.volume -= startVolume * Time.deltaTime / seconds;
            yield return null;
        }

        audioSource.Stop();
        audioSource.volume = startVolume;
    }

    /// <summary>
    /// Starts the source silent and brings it up to its volume over the given time.
    /// </summary>
    public static IEnumerator FadeIn(AudioSource audioSource, float seconds)
    {
        float targetVolume = audioSource.volume;
        audioSource.volume = 0;
        audioSource.Play();

        while (audioSource.volume < targetVolume)
        {
            audioSource.volume += targetVolume * Time.deltaTime / seconds;
            yield return null;
        }

        audioSource.volume = targetVolume;
    }
}
