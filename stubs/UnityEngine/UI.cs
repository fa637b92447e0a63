// Stand-in for Unity's UI, not Unity: the fields the game sets, without drawing.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Text : Behaviour
    {
        public string text;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1f;
    }
}
