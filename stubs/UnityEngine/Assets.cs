// Stand-in for UnityEngine's asset types (Material, Shader, Texture, Texture2D, Sprite, PhysicMaterial, Font): plain named state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Shader shader;

        /// <summary>A blank material (a scene's unset field) uses Unity's default shader.</summary>
        internal Material()
        {
            shader = Shader.Find("Standard");
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _textures = new Dictionary<string, Texture>(source._textures);
            _colors = new Dictionary<string, Color>(source._colors);
        }

        internal override Object CloneAsset() => new Material(this);

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Texture GetTexture(string propertyName) => _textures.TryGetValue(propertyName, out Texture t) ? t : null;
        public void SetTexture(string propertyName, Texture texture) => _textures[propertyName] = texture;
        public void SetColor(string propertyName, Color color) => _colors[propertyName] = color;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        internal Shader()
        {
        }

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            lock (Shaders)
            {
                // Any name gives a shader here, made on its first request, whereas Unity's
                // Shader.Find returns null for a shader it cannot find.
                if (!Shaders.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    Shaders[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            // Only the size is kept here, with no pixel storage such as Unity allocates.
            this.width = width;
            this.height = height;
        }

        internal Texture2D()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        internal Sprite()
        {
        }

        /// <summary>
        /// Here rect and pivot are ignored, unlike Unity's Sprite.Create, which keeps both on the
        /// sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture == null ? "" : texture.name };
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;

        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
