// Stand-in for UnityEngine.Sprite, Texture, Texture2D and RenderTexture: blank placeholders.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite() { }
    }

    public class Texture : Object
    {
        public Texture() { }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D() { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture() { }
    }
}
