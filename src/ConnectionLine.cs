/*
 * Lights one emissive material slot on a platform when the stone note event for its puzzle and
 * stone arrives, and darkens it on that puzzle's reset id. Start caches the material, starts it
 * dark, subscribes and builds both ids. OnDestroy unsubscribes.
 */
using UnityEngine;

public class ConnectionLine : MonoBehaviour {

    public int glowingMaterialID = 1;
    Material material;
    public MeshRenderer platformRenderer;

    public int stoneID;
    public int puzzleID;

    string stoneIDString;
    string resetString;

    bool isActive;
	// Use this for initialization
	void Start () {
        // Renderer.materials returns this renderer's own material instances, so the emission
        // toggle affects only this platform.
        material = platformRenderer.materials[glowingMaterialID];
        SetActive(false);
        EventManager.Instance().RegisterForStoneNoteEvent(OnStoneNoteEvent);
        // For example, puzzleID 2 and stoneID 5 give "2_5".
        stoneIDString = puzzleID + "_" + stoneID;
        resetString = StartSequencePlatform.RESET_STRING+puzzleID;
    }

    void OnDestroy() {
        EventManager.Instance().UnregisterForStoneNoteEvent(OnStoneNoteEvent);
    }
	
    public void SetActive(bool active) {
        // The flag is kept for IsActive, separate from the material keyword.
        isActive = active;
        if (active) {

            material.EnableKeyword("_EMISSION"); 

        } else {
            material.DisableKeyword("_EMISSION");
        }


    }


    public void OnStoneNoteEvent(string id, NoteEvent.Note note) {
        // Ids for other stones or puzzles leave the state as it is.
        if (id == stoneIDString)
            SetActive(true);
        else if (id == resetString)
            SetActive(false);
    }


    public bool IsActive()
    {
        return isActive;
    }
}
