using UnityEngine;

/// <summary>
/// Switches every connection line in the segment together.
/// </summary>
public class ConnectionSegment : MonoBehaviour
{
    public ConnectionLine[] connectionLines;
    // Start is called before the first frame update
    void Start()
    {
        
    }
    public void SetActive(bool active)
    {
        foreach (ConnectionLine connection in connectionLines)
        {
            connection.SetActive(active);
        }
    }
}
