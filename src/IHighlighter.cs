/*
 * A base MonoBehaviour whose SetPlayerNearObject does nothing unless a subclass overrides it.
 */
using UnityEngine;
using cakeslice;

public class IHighlighter : MonoBehaviour, IPlayerDetector
{
    public virtual void SetPlayerNearObject(bool playerNear) { }
}
