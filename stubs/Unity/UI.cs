// Stand-in for Unity's UI and TextMesh Pro components (not Unity itself): they only hold their values.
namespace UnityEngine.UI
{
    public class Button : Component { }

    public class Slider : Component
    {
        /// <summary>
        /// No clamping here, unlike Unity's Slider.
        /// </summary>
        public float minValue, maxValue, value;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
        public UnityEngine.Color color;
    }
}
