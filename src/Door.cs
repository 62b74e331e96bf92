/*
 * Slides the object 4 units down from its start position at 2 units per second once openDoor has
 * been called.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    Vector3 openPosition;

    private float MOVE_SPEED = 2f;
    private bool moveDown;

    void Start()
    {
        // The target is fixed once at Start; for example, a door starting at y 3 stops at y -1.
        openPosition = new Vector3(transform.position.x, transform.position.y - 4f, transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {
        if (moveDown && Vector3.Distance(transform.position, openPosition) > 0.001f)
        {
            float step = MOVE_SPEED * Time.deltaTime; // calculate distance to move
            transform.position = Vector3.MoveTowards(transform.position, openPosition, step);
        }
    }

    public void openDoor() {
        moveDown = true;
    }
}
