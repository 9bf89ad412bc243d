// Stand-in for the Unity engine (not the engine): the animator remembers what was set, UI images
// and texts hold their values, sprites are blank placeholders and gizmos draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        [System.NonSerialized] private readonly List<string> m_Triggers = new List<string>();
        [System.NonSerialized] private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        /// <summary>Every trigger set, in order.</summary>
        public IReadOnlyList<string> Triggers => m_Triggers;
        public IReadOnlyDictionary<string, bool> Bools => m_Bools;

        public static int StringToHash(string name)
        {
            int hash = name.GetHashCode();
            s_Names[hash] = name;
            return hash;
        }

        public void SetTrigger(int id) => m_Triggers.Add(s_Names[id]);
        public void SetBool(int id, bool value) => m_Bools[s_Names[id]] = value;
    }

    /// <summary>Blank placeholder art.</summary>
    public class Sprite : Object
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
