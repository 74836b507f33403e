// Stand-in for Unity's rendering types (Camera, Canvas, renderers, sprites, textures, materials, shaders,
// Screen, QualitySettings, GUIStyle): they keep what scripts set and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            // When no camera is tagged MainCamera, this falls back to any camera, unlike Unity,
            // which gives null.
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        public float orthographicSize { get; set; } = 5f;

        /// <summary>For an orthographic camera: the screen's centre is the camera's position, its height 2 * orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Camera rotation is ignored and every camera is treated as orthographic. For example,
            // a size of 5 gives 10/1080 units per pixel, so pixel (960,540) maps to the camera's
            // own x and y.
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * unitsPerPixel, c.y + (position.y - Screen.height / 2f) * unitsPerPixel, c.z + position.z);
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        public Camera worldCamera { get; set; }
    }

    public interface ICanvasRaycastFilter
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        private Texture2D _texture;

        /// <summary>The sprite's texture: a blank one of the same name.</summary>
        public Texture2D texture => _texture ??= new Texture2D { name = name };
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out int id))
                    _ids[name] = id = _ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Vector4> _vectors = new Dictionary<int, Vector4>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            foreach (KeyValuePair<int, Vector4> v in source._vectors)
                _vectors[v.Key] = v.Value;
        }

        public Texture mainTexture { get; set; }

        public void SetVector(int nameID, Vector4 value) => _vectors[nameID] = value;
    }

    public class Renderer : Component
    {
        private Material _instance;

        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own copy of the shared material, made on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ReferenceEquals(sharedMaterial, _instance))
                    sharedMaterial = _instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                return sharedMaterial;
            }
            set => sharedMaterial = _instance = value;
        }

        public Material[] materials
        {
            get => material == null ? new Material[0] : new[] { material };
            set => material = value.FirstOrDefault();
        }

        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed, unlike Unity, which reports the actual window.
        /// </summary>
        public static int width => 1920;

        public static int height => 1080;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public class GUIStyle
    {
    }
}
