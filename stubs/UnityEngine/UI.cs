// Stand-in for Unity's UI (namespace UnityEngine.UI) and CanvasGroup: components that keep the values the
// game sets (texts, colours, sprites, slider values, alphas) so they can be read back; nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        float current, min, max = 1;

        public RectTransform fillRect { get; set; }
        // like Unity, the value stays within minValue (0 here)..maxValue
        public virtual float value { get { return current; } set { current = Mathf.Clamp(value, min, max); } }
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
    }

    public class LayoutElement : MonoBehaviour
    {
        public virtual float minHeight { get; set; } = -1;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public int constraintCount { get; set; } = 2;
    }
}
