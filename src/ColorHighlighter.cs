/*
 * Shows an outline only while the player is near: Start hides it and SetPlayerNearObject switches
 * it.
 */
using UnityEngine;
using cakeslice;
public class ColorHighlighter : IHighlighter
{

    public Outline outline;

    private void Start()
    {
        outline.enabled = false;
    }

    public override void SetPlayerNearObject(bool playerNear)
    {
        outline.enabled = playerNear;
    }

}
