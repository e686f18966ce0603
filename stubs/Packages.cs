// Stand-in for Unity's events, UI, scene management and serialization namespaces, and for the
// TextMeshPro and DOTween packages: only the members that the game's scripts call. Not their code.
// No animation runs here: a move puts the transform at its end value at once, a shake changes nothing.
using System;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action _listeners;
        public void AddListener(Action call) => _listeners += call;
        public void Invoke() => _listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>At the end of the frame, every root object not kept by DontDestroyOnLoad goes and the scene is built.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }
}

namespace DG.Tweening
{
    using UnityEngine;

    public enum Ease { OutQuart }

    public enum ShakeRandomnessMode { Full, Harmonic }

    public class Tween
    {
        public Tween SetEase(Ease ease) => this;
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMoveX(this Transform t, float endValue, float duration)
        {
            t.position = new Vector3(endValue, t.position.y, t.position.z);
            return new Tween();
        }

        public static Tween DOMoveY(this Transform t, float endValue, float duration)
        {
            t.position = new Vector3(t.position.x, endValue, t.position.z);
            return new Tween();
        }

        public static Tween DOShakePosition(this Transform t, float duration, float strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true) => new Tween();

        public static Tween DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true) => new Tween();

        public static Tween DOShakeScale(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full) => new Tween();
    }
}
