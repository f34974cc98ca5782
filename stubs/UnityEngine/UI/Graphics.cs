// Stands in for Unity's UI graphics (UnityEngine.UI): Graphic, Text, Image, and TextAnchor. They hold what
// they would draw; the player's `show` reads it.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft, MiddleCenter }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        // the scene's rects are not laid out as drawn, so only a Graphic the scene marks takes the pointer
        public bool raycastTarget { get; set; }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        float fill = 1f;
    }
}
