// Stand-in for the Unity engine's modules (UnityEngine): log, input, camera, time, settings,
// attributes, sprites, audio, the Animator and 2D physics, as design.md describes them. Not Unity's
// code. There is no screen, sound device or art here: sprites and clips are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Input
    {
        /// <summary>In world units: the host's pointer.</summary>
        public static Vector3 mousePosition => Engine.mouse;
        public static bool GetKeyUp(string key) => Engine.keysUp.Contains(key);
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public class SerializeField : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>No sound device here: Play prints the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => Debug.Log("Sound: " + (clip ? clip.name : "none"));
    }

    /// <summary>
    /// Stands in for the clip it would play: on its first Update while enabled it sends each of the
    /// clip's animation events to its own object, as Unity's animation events do.
    /// </summary>
    public class Animator : Behaviour
    {
        public string[] events = new string[0];
        bool _played;

        void Update()
        {
            if (_played) return;
            _played = true;
            foreach (var e in events) gameObject.SendMessage(e);
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool Overlaps(Collider2D other) => false;

        /// <summary>Lists the other active colliders that overlap this one, on the filter's layers.</summary>
        public int OverlapCollider(ContactFilter2D filter, List<Collider2D> results)
        {
            results.Clear();
            results.AddRange(Object.FindObjectsOfType<Collider2D>().Where(c => c != this && c.enabled && Overlaps(c)
                && (!filter.useLayerMask || (filter.layerMask & 1 << c.gameObject.layer) != 0)));
            return results.Count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Holds(Vector3 point) =>
            Math.Abs(point.x - transform.position.x) <= size.x / 2 && Math.Abs(point.y - transform.position.y) <= size.y / 2;

        internal override bool Overlaps(Collider2D other) => other is BoxCollider2D box
            && Math.Abs(transform.position.x - box.transform.position.x) < (size.x + box.size.x) / 2
            && Math.Abs(transform.position.y - box.transform.position.y) < (size.y + box.size.y) / 2;
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public int layerMask;
        public void SetLayerMask(int mask) => layerMask = mask;
    }

    public static class LayerMask
    {
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(n => Array.IndexOf(Engine.Layers, n)).Where(i => i >= 0).Sum(i => 1 << i);
    }
}
