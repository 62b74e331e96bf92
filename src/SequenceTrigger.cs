/*
 * Plays a timeline asset on a director when a collider enters the trigger; by default it then
 * destroys its own object, so the cutscene fires once.
 */
using UnityEngine;
using UnityEngine.Playables;

public class SequenceTrigger : MonoBehaviour
{
    public bool triggerOnlyOnce = true;

    public PlayableAsset timeline;
    public PlayableDirector director;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        TriggerCutscene();
    }

    void TriggerCutscene() {
        director.Play(timeline);
        if (triggerOnlyOnce)
            Destroy(gameObject);
    }
}
