using UnityEngine;
using UnityEngine.UI;

public class Arrow : MonoBehaviour
{

    public Sprite arrowStart;
    public Sprite arrowEnd;

    // Start is called before the first frame update
    void Start()
    {
        CreateArrow(5, false);
    }

    /// <summary>
    /// Stacks length shaft sprites upward, 0.2 units apart, then places the head. When facing down,
    /// the head goes one sprite below the origin, right under the shaft.
    /// </summary>
    private void CreateArrow(int length, bool facingUpwards)
    {
        float spriteHeight = 0.2f;

        for (int i = 0; i < length; i++)
        {
            GameObject arrowPartStart = createSprite(arrowStart);
            arrowPartStart.transform.position = this.transform.position;
            arrowPartStart.transform.parent = gameObject.transform;
            arrowPartStart.transform.Translate(0f, i * spriteHeight, 0f);
        }

        GameObject arrowPartEnd = createSprite(arrowEnd);
        arrowPartEnd.transform.position = this.transform.position;
        arrowPartEnd.transform.parent = gameObject.transform;

        if (facingUpwards)
        {

            // Facing up, the head stays at the origin and is only rotated 180°.
            arrowPartEnd.transform.Rotate(new Vector3(0f, 0f, 1f), 180f);
        }
        else
        {
            arrowPartEnd.transform.Translate(0f, -spriteHeight, 0f);
        }

    }

    private GameObject createSprite(Sprite sprite)
    {
        GameObject newSprite = new GameObject("New Sprite");
        var image = newSprite.AddComponent<SpriteRenderer>();
        image.sprite = sprite;

        return newSprite;
    }
}
