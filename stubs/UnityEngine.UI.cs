// Stand-in for Unity's UI package (UnityEngine.UI): Image, Text, Toggle and Button, holding the
// values the scripts set and read. Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour { }

    public class Toggle : Selectable
    {
        public bool isOn = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
