using UnityEngine;

public class LevelChanger : MonoBehaviour
{

    //name of the level that will be transitioned into after finishing
    public string nextLevelName;

    //a fading screen implementation
    public FadingScreen fadingScreen;

    /// <summary>
    /// Fires for any collider entering; the fade then loads nextLevelName.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // start fading in order to transition into next level afterwards
        fadingScreen.FadeOut(nextLevelName);
    }

}
