// Stand-ins of UnityEngine.UI (Text, RawImage, InputField, Button, ScrollRect), UnityEngine.Events and
// UnityEngine.SceneManagement, with the members the scripts use. Not the engine.
using System;
using System.Collections.Generic;
using EngineHost;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners run in order; an exception in one is logged, as the engine does.</summary>
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray())
            {
                try { call(arg0); }
                catch (Exception e) { Host.LogException(e, call.Method.DeclaringType.Name + "." + call.Method.Name); }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is destroyed and built again by the host's builder at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class RawImage : Graphic
    {
        public Texture2D texture { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class InputField : MonoBehaviour
    {
        public class SubmitEvent : UnityEvent<string> { }

        string value = string.Empty;

        /// <summary>null reads back as empty, as in the engine.</summary>
        public string text { get { return value; } set { this.value = value ?? string.Empty; } }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }

    /// <summary>Moves its content by the velocity each frame, slowing down, and reports the move.</summary>
    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        void Update()
        {
            if (content == null || Math.Abs(velocity.y) < 1f) return;
            float y = content.anchoredPosition.y + velocity.y * Time.deltaTime;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, Math.Clamp(y, 0f, Math.Max(0f, content.sizeDelta.y)));
            velocity = velocity * (float)Math.Pow(0.135, Time.deltaTime);
            onValueChanged.Invoke(content.anchoredPosition);
        }
    }
}
