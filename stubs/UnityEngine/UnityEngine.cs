// A stand-in for the Unity engine: only what src/ calls, and the engine's part that the scripts rely on
// (Start, Invoke by name, coroutines, clicks, scene loading), driven by MonoBehaviour.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Titles a group of fields in the inspector; it has no effect here.
    /// </summary>
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>
    /// A blank placeholder for a sprite asset.
    /// </summary>
    public class Sprite
    {
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
    }

    public static class Time
    {
        /// <summary>
        /// The length of the running frame; 0 outside a frame, where a click takes no time.
        /// </summary>
        public static float deltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// A whole number from minInclusive up to, not including, maxExclusive.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return generator.Next(minInclusive, maxExclusive);
        }
    }

    public class GameObject
    {
        private readonly List<Component> components = new List<Component>();
        private readonly GameObject parent;

        public GameObject(GameObject parent = null)
        {
            this.parent = parent;
        }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Active only while this object and every parent above it are active.
        /// </summary>
        public bool activeInHierarchy => activeSelf && (parent == null || parent.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Adds the component; a behaviour joins the loaded scene and gets its Start() on the next frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                MonoBehaviour.scene.Add(behaviour);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// The behaviours of the loaded scene, in the order they were added.
        /// </summary>
        internal static readonly List<MonoBehaviour> scene = new List<MonoBehaviour>();
        private static float gameTime;

        private readonly List<(string method, float due)> invokes = new List<(string method, float due)>();
        private readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        private bool started;

        /// <summary>
        /// Calls the method of that name, private ones too, once the game time has gone on by time seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            invokes.Add((methodName, gameTime + time));
        }

        /// <summary>
        /// Runs the routine at once up to its first yield, then on by one step each frame until it ends.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add(routine);
        }

        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }

        /// <summary>
        /// The engine's frame: calls Start() once on each behaviour added since the frame before, resumes the
        /// coroutines, then runs the Invokes that have come due.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            gameTime += deltaTime;
            foreach (MonoBehaviour behaviour in scene.ToArray())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }

                foreach (IEnumerator routine in behaviour.coroutines.ToArray())
                {
                    if (!routine.MoveNext())
                        behaviour.coroutines.Remove(routine);
                }

                foreach ((string method, float due) call in behaviour.invokes.FindAll(call => call.due <= gameTime))
                {
                    behaviour.invokes.Remove(call);
                    behaviour.Call(call.method);
                }
            }
            Time.deltaTime = 0f;
        }

        private void Call(string methodName)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            GetType().GetMethod(methodName, flags)?.Invoke(this, null);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// A click from the player: it reaches the listeners only while the button is interactable and its
        /// object active.
        /// </summary>
        public void Click()
        {
            if (interactable && gameObject.activeInHierarchy)
                onClick.Invoke();
        }

        public class ButtonClickedEvent
        {
            private Action listeners;

            public void AddListener(Action call)
            {
                listeners += call;
            }

            public void Invoke()
            {
                listeners?.Invoke();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The build settings: each scene's name with what builds its objects.
        /// </summary>
        public static readonly Dictionary<string, Action> buildSettings = new Dictionary<string, Action>();

        /// <summary>
        /// Drops the behaviours of the loaded scene and builds the named one in its place.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!buildSettings.TryGetValue(sceneName, out Action build))
            {
                Console.Error.WriteLine($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            MonoBehaviour.scene.Clear();
            build();
        }
    }
}
