/// <summary>
/// Told by a NearObjectTrigger when the player comes near the object or leaves it.
/// </summary>
public interface IPlayerDetector
{
    void SetPlayerNearObject(bool isPlayerNear);
}
