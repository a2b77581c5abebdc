// Stand-in for the Unity engine's UI components (UnityEngine.UI): only the members the game sets.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
    }

    public class Button : Behaviour
    {
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
