// Stand-in for Unity's Resources, sprites and UI components. A prefab here is a layout file,
// Resources/<path>.layout beside the program: one line a GameObject, "path: Component, Component"
// with the root's path empty and a leading '!' for an object that starts inactive. A sprite atlas
// is a folder of placeholder images. It is not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.U2D;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        /// <summary>A GameObject from a layout file or a SpriteAtlas from a folder; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Only GameObject and SpriteAtlas load here, and any other type gives null; Unity
            // loads any asset type found under a Resources folder.
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(GameObject) && File.Exists(file + ".layout"))
            {
                return LoadLayout(Path.GetFileName(path), File.ReadAllLines(file + ".layout")) as T;
            }
            if (typeof(T) == typeof(SpriteAtlas) && Directory.Exists(file))
            {
                return new SpriteAtlas(Directory.GetFiles(file).Select(f => new Sprite { name = Path.GetFileNameWithoutExtension(f) })) as T;
            }
            return null;
        }

        /// <summary>
        /// This does nothing here; Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        static GameObject LoadLayout(string name, IEnumerable<string> lines)
        {
            var root = new GameObject(name, true);
            foreach (var line in lines.Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                var parts = line.Split(new[] { ':' }, 2);
                var path = parts[0].Trim().TrimStart('!');
                var gameObject = root;
                if (path.Length > 0)
                {
                    var slash = path.LastIndexOf('/');
                    gameObject = new GameObject(path.Substring(slash + 1), true);
                    gameObject.transform.parent = slash < 0 ? root.transform : root.transform.Find(path.Substring(0, slash));
                }
                gameObject.activeSelf = !parts[0].Trim().StartsWith("!");
                foreach (var typeName in parts.ElementAtOrDefault(1)?.Split(',') ?? Array.Empty<string>())
                {
                    gameObject.AddComponent(ComponentType(typeName.Trim()));
                }
            }
            return root;
        }

        static Type ComponentType(string typeName)
        {
            if (!componentTypes.TryGetValue(typeName, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(EngineHost.LoadableTypes)
                    .First(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
                componentTypes[typeName] = type;
            }
            return type;
        }
    }

    public class Sprite : Object
    {
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly List<Sprite> sprites;

        internal SpriteAtlas(IEnumerable<Sprite> sprites)
        {
            this.sprites = sprites.ToList();
        }

        /// <summary>
        /// This returns the stored sprite itself, whereas Unity's SpriteAtlas.GetSprite returns a
        /// clone.
        /// </summary>
        public Sprite GetSprite(string name) => sprites.FirstOrDefault(s => s.name == name);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke() => listeners.ToList().ForEach(call => call());
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }

        internal override void CopyFrom(Component source) => text = ((Text)source).text;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }

        internal override void CopyFrom(Component source) => sprite = ((Image)source).sprite;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        /// <summary>A host or a test clicks with onClick.Invoke().</summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
