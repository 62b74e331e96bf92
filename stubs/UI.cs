// Stand-in for Unity's UI packages: UnityEngine.UI (Image, Text, Button), UnityEngine.EventSystems
// (EventSystem) and TextMesh Pro (TextMeshPro, TextMeshProUGUI). Nothing is drawn: each keeps what
// the scripts set.
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public enum OriginHorizontal
        {
            Left,
            Right
        }

        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1f;
        public int fillOrigin;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public void Select()
        {
            EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private GameObject selected;

        /// <summary>
        /// The first active event system in the scene.
        /// </summary>
        public static EventSystem current
        {
            get { return FindObjectOfType<EventSystem>(); }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public void SetSelectedGameObject(GameObject selection)
        {
            selected = selection;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
