// Stand-in for the Unity engine, its UI, TextMeshPro and Netcode: a scene run frame by frame.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";

        // Immediate rather than at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent = null;
                foreach (var child in gameObject.transform.Children.ToArray()) Destroy(child.gameObject);
                foreach (var component in gameObject.Components.ToArray()) Destroy(component);
            }
            else if (obj is Component component && component.gameObject.Components.Remove(component) &&
                component is MonoBehaviour behaviour && MonoBehaviour.Live.Remove(behaviour)) behaviour.Call("OnDestroy");
        }

        // The copy takes the component alone, not the template's children.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Component
        {
            var copy = new GameObject(original.name).Attach((T)original.MemberwiseClone());
            copy.transform.parent = parent;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        public GameObject(string name) => (this.name, transform) = (name, Attach(new RectTransform()));
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        internal bool activeInHierarchy => activeSelf && transform.parent?.gameObject.activeInHierarchy != false;
        /// <summary>
        /// Unlike Unity, SetActive here calls no OnEnable or OnDisable; it only changes which
        /// behaviours RunFrame updates.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new() => Attach(new T());
        public T? GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour) { MonoBehaviour.Live.Add(behaviour); behaviour.Call("Awake"); }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; } = null!;
        public Transform transform => gameObject.transform;
        internal T? InParents<T>() where T : Component => gameObject.GetComponent<T>() ?? transform.parent?.InParents<T>();
    }

    public class Transform : Component
    {
        private Transform? _parent;
        internal readonly List<Transform> Children = new();
        public Vector3 localPosition, localScale = Vector3.one;
        public Quaternion localRotation;
        public int childCount => Children.Count;
        public Transform GetChild(int index) => Children[index];
        // Re-adding to the same parent moves it to the end.
        public void SetAsLastSibling() => parent = _parent;

        public Transform? parent
        {
            get => _parent;
            set { _parent?.Children.Remove(this); _parent = value; value?.Children.Add(this); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = Matrix4x4.TRS(localPosition, localRotation, localScale).MultiplyPoint3x4(point);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
    }

    public class RectTransform : Transform { public Vector2 anchorMin, anchorMax, pivot; public Rect rect; }
    /// <summary>
    /// Checks only that the object is active in the hierarchy, since this stub has no enabled flag;
    /// Unity's isActiveAndEnabled also needs the behaviour to be enabled.
    /// </summary>
    public class Behaviour : Component { public bool isActiveAndEnabled => gameObject.activeInHierarchy; }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> Live = new();

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        // One frame of the player loop: Update on each live behaviour, then LateUpdate on each.
        public static void RunFrame()
        {
            Time.frameCount++;
            foreach (var method in new[] { "Update", "LateUpdate" })
                foreach (var behaviour in Live.ToArray()) if (behaviour.isActiveAndEnabled) behaviour.Call(method);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay }
    public class Camera { public static Camera? main; }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera? worldCamera;
        public Canvas rootCanvas => transform.parent?.InParents<Canvas>()?.rootCanvas ?? this;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera? camera, Vector3 point) => new(point.x, point.y);

        // For a root canvas, whose parent is the screen.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera? camera, out Vector2 localPoint)
        {
            localPoint = new((screenPoint.x - rect.localPosition.x) / rect.localScale.x, (screenPoint.y - rect.localPosition.y) / rect.localScale.y);
            return true;
        }
    }

    public record struct Vector2(float x, float y);
    public record struct Vector3(float x, float y, float z) { public static Vector3 one => new(1f, 1f, 1f); }

    // Only the identity rotation exists here, so a Matrix4x4 scales and translates.
    public struct Quaternion { public static Quaternion identity => default; }

    public record struct Matrix4x4(Vector3 position, Vector3 scale)
    {
        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) => new(position, scale);
        public Vector3 MultiplyPoint3x4(Vector3 p) => new(position.x + scale.x * p.x, position.y + scale.y * p.y, position.z + scale.z * p.z);
    }

    public record struct Rect(float x, float y, float width, float height)
    {
        public Vector2 center => new(x + width / 2f, y + height / 2f);
        public float yMax => y + height;
    }

    public record struct Color(float r, float g, float b, float a) { public static Color white => new(1f, 1f, 1f, 1f); }
    /// <summary>
    /// Fixed at 1080 and settable here, whereas Unity's Screen.height is read-only and follows the
    /// actual window.
    /// </summary>
    public static class Screen { public static int height = 1080; }
    /// <summary>
    /// frameCount is a settable field that only RunFrame advances, while Unity's is read-only.
    /// </summary>
    public static class Time { public static int frameCount; public static float timeScale = 1f; }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public bool raycastTarget = true;
        public Color color;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas? canvas => InParents<Canvas>();
    }
}

namespace TMPro
{
    public enum TextWrappingModes { NoWrap }
    public enum TextOverflowModes { Overflow }
    public enum TextAlignmentOptions { Bottom }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize;
        public bool richText, enableAutoSizing;
        public TextWrappingModes textWrappingMode;
        public TextOverflowModes overflowMode;
        public TextAlignmentOptions alignment;
    }
}

namespace Unity.Netcode
{
    public record struct NetworkTime(float TimeAsFloat);

    public class NetworkManager : UnityEngine.MonoBehaviour
    {
        public static NetworkManager? Singleton;
        /// <summary>
        /// IsListening and ServerTime are plain settable fields here, while Netcode's are read-only
        /// and follow the network session.
        /// </summary>
        public bool IsListening;
        public NetworkTime ServerTime;
        private void Awake() => Singleton = this;
    }
}
