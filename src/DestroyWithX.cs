using UnityEngine;

//This is a script that hides an object if submit is pressed. Hardwired to look for the submit button and a specific game object to hide.
public class DestroyWithX : MonoBehaviour
{

    public GameObject openAndCloseObject;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        // If the submit button is pressed it will deactivate the game object.
        if (Input.GetButton("Submit"))
        {

            // GetButton is true every frame the button is held, so the object is hidden on the
            // first held frame.
            openAndCloseObject.SetActive(false);
        }
    }
}
