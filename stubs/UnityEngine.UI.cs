// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.SceneManagement: UI components
// that hold their state (Graphic colour, Image sprite and fill, Text, Button with its onClick,
// InputField, CanvasScaler), UnityEvent, and SceneManager loading the host's scene builders.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        internal void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
        }

        internal UnityEvent Copy()
        {
            UnityEvent e = (UnityEvent)MemberwiseClone();
            e.listeners = new List<UnityAction>(listeners);
            return e;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>What the event system does on a click: nothing unless the button is active
        /// and enabled.</summary>
        public bool Click()
        {
            if (destroyed || !enabled || !gameObject.activeInHierarchy) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        internal static int active = -1;

        /// <summary>Host side: the builder that makes the scene of this build index and name.</summary>
        public static void Register(int buildIndex, string name, Action build)
        {
            builders[buildIndex] = build;
            names[buildIndex] = name;
        }

        public static Scene GetActiveScene() => new Scene { name = active < 0 ? "" : names[active], buildIndex = active };

        /// <summary>Loads at the end of the current frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!builders.ContainsKey(sceneBuildIndex)) throw new ArgumentException("Scene " + sceneBuildIndex + " is not in the build");
            PlayerLoop.pendingScene = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            foreach (KeyValuePair<int, string> p in names)
            {
                if (p.Value == sceneName)
                {
                    LoadScene(p.Key);
                    return;
                }
            }
            throw new ArgumentException("Scene '" + sceneName + "' is not in the build");
        }
    }
}
