// Stand-in for the Unity engine's asset types: Sprite, Font, Material, AudioClip. The art and sound are missing:
// Resources.Load makes blank placeholders of these that hold the values the scripts read and write.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; set; }
        public Rect textureRect { get; set; }
    }

    public class Font : Object { }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
        public void SetTextureScale(string propertyName, Vector2 scale) => scales[propertyName] = scale;
    }
}
