// Stand-in for the Unity engine's renderers: Renderer, SpriteRenderer, MeshRenderer, ParticleSystemRenderer and
// TextMesh. Nothing is drawn: they hold the values the scripts set.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial { get => material; set => material = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public float characterSize = 1f;
        public int fontSize;
    }
}
