// Plain stand-in for the engine's immediate-mode GUI: labels are kept as the last text drawn at each place.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>The text each label drew last, by its rectangle.</summary>
        public static readonly Dictionary<Rect, string> labels = new Dictionary<Rect, string>();

        public static Color color = Color.white;

        public static void Label(Rect position, string text)
        {
            labels[position] = text;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Stand-in for the engine's UI namespace; the scripts import it but use the other UI library.</summary>
    public class Text : Behaviour
    {
        public string text;
    }
}
