// Stand-in of the Unity engine's core (namespace UnityEngine), written from what src/ calls: objects and
// components, the MonoBehaviour messages, coroutines, RectTransform, WWW (real HTTP), Texture2D (real
// pixels), PlayerPrefs (a file), Application, Input, Time. Not the engine; EngineHost.Host runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using EngineHost;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static void Destroy(Object obj) { Host.Destroy(obj); }

        /// <summary>Clones a GameObject with its children and components, as the engine does for prefabs.</summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)(Object)Host.Clone((GameObject)(Object)original); }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Host.components.OfType<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);
        }

        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            // Every object gets a RectTransform as its first component, which the transform
            // property reads back; Unity gives an object made this way a plain Transform.
            Attach(new RectTransform());
            Host.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; internal set; }
        public bool activeInHierarchy { get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Host.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Host.components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            Host.Refresh(this);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        /// <summary>This object first, then its children depth first (inactive ones too).</summary>
        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            if (found != null) return found;
            foreach (var child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Host.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

        internal Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        /// <summary>
        /// worldPositionStays is ignored: only the parent link changes. Unity, when it is true,
        /// adjusts the local position, rotation and scale so the object keeps its place in the
        /// world.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Link(parent);
            Host.Refresh(go);
        }

        internal void Link(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
        }
    }

    /// <summary>Pivot at the top centre, as list contents have it: lowering offsetMin.y grows sizeDelta.y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPosition.x - sizeDelta.x * 0.5f, anchoredPosition.y - sizeDelta.y); }
            set
            {
                var change = value - offsetMin;
                sizeDelta -= change;
                anchoredPosition += new Vector2(change.x * 0.5f, 0);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started, live;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
    }

    /// <summary>A running coroutine: a stack of enumerators, the innermost on top.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int frame;
        internal float until;
        internal object waitingFor;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public override string ToString() { return string.Format("({0:0.##}, {1:0.##})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public override string ToString() { return string.Format("RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a); }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Log(Convert.ToString(message)); }
    }

    public static class Time
    {
        public static float deltaTime { get { return Host.DeltaTime; } }
    }

    public static class Input
    {
        internal static bool held, down, up;
        internal static Vector3 position;

        public static Vector3 mousePosition { get { return position; } }
        /// <summary>
        /// Only button 0 is ever reported, so any other button reads as not pressed; Unity reports
        /// the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }

    public static class Application
    {
        /// <summary>PERSISTENT_DATA_PATH, with no separator at its end, as the engine gives it.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "members-app");
                Directory.CreateDirectory(path);
                return path.TrimEnd('/');
            }
        }

        /// <summary>
        /// Both calls are only recorded by the host: no browser opens and the program goes on
        /// running, whereas Unity opens the link and quits the player.
        /// </summary>
        public static void OpenURL(string url) { Host.Record("OpenURL " + url); }
        public static void Quit() { Host.Record("Quit"); }
    }

    /// <summary>Kept in one JSON file beside the app's other files under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    /// <summary>
    /// Real HTTP: a GET, or a POST of the form's fields. As a yield instruction it waits until done;
    /// reading a result before then waits for it.
    /// </summary>
    public class WWW : IEnumerator
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        static int pending;
        internal static int Pending { get { return Volatile.Read(ref pending); } }
        internal static int Created { get; private set; }

        readonly Task task;
        byte[] body = new byte[0];
        string failure;
        bool waited;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            Interlocked.Increment(ref pending);
            Created++;
            task = Fetch(url, form);
        }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                await Task.Yield();
                using (var response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                Interlocked.Decrement(ref pending);
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { task.Wait(); return failure; } }
        public byte[] bytes { get { task.Wait(); return body; } }
        public int size { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>A new texture each read; an 8x8 placeholder when the bytes are no image.</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(8, 8);
                if (!tex.LoadImage(bytes)) tex = new Texture2D(8, 8);
                return tex;
            }
        }

        /// <summary>As in the engine, a routine waiting on a request resumes on a later frame, never on the one it started.</summary>
        public bool MoveNext()
        {
            if (waited) return !isDone;
            waited = true;
            return true;
        }
        public object Current { get { return null; } }
        public void Reset() { }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    /// <summary>Real pixels, RGBA, rows counted from the bottom as the engine does.</summary>
    public class Texture2D : Object
    {
        byte[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height) { Resize(width, height); }
        /// <summary>
        /// The format and mipChain are ignored: every texture here holds four bytes per pixel
        /// (RGBA) and has no mipmaps, unlike Unity, which stores the format asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        internal void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (image == null) return false;
            Resize(image.Width, image.Height);
            int row = width * 4;
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(image.Data, (height - 1 - y) * row, pixels, y * row, row);
            return true;
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality)
        {
            int row = width * 4;
            var topFirst = new byte[pixels.Length];
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(pixels, (height - 1 - y) * row, topFirst, y * row, row);
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(topFirst, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
                return stream.ToArray();
            }
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var colors = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int p = ((y + j) * width + x + i) * 4;
                    colors[j * blockWidth + i] = new Color(pixels[p] / 255f, pixels[p + 1] / 255f, pixels[p + 2] / 255f, pixels[p + 3] / 255f);
                }
            return colors;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                {
                    int p = ((y + j) * width + x + i) * 4;
                    var c = colors[j * blockWidth + i];
                    pixels[p] = ToByte(c.r); pixels[p + 1] = ToByte(c.g); pixels[p + 2] = ToByte(c.b); pixels[p + 3] = ToByte(c.a);
                }
        }

        static byte ToByte(float f) { return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f); }

        /// <summary>
        /// Empty, since GetPixels and EncodeToJPG read the same byte array that SetPixels writes;
        /// in Unity, Apply is what copies changed pixels to the GPU for drawing.
        /// </summary>
        public void Apply() { }
    }
}
