// Stand-in for part of the Unity engine: canvas UI (Text, Button, Toggle, InputField, Slider,
// Image), UnityEvent, and immediate-mode GUI. Nothing is drawn: `show` prints what each shows,
// and the console's click, type and toggle commands act on the controls by name or label.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        UnityAction _calls;
        public void AddListener(UnityAction call) { _calls += call; }
        public void Invoke() { if (_calls != null) _calls(); }
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> _calls;
        public void AddListener(UnityAction<T0> call) { _calls += call; }
        public void Invoke(T0 arg0) { if (_calls != null) _calls(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// Setting value here neither clamps it to minValue and maxValue nor raises any event,
        /// since there is no onValueChanged; Unity's Slider does both.
        /// </summary>
        public float minValue, maxValue = 1, value;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        internal static void Click(string name)
        {
            var button = Active<Button>(name);
            if (button != null) button.onClick.Invoke();
            else GUI.pendingClick = name;
        }

        internal static T Active<T>(string name) where T : Behaviour
        {
            foreach (var go in Engine.objects.ToArray())
                if (go && go.activeInHierarchy && go.name == name)
                {
                    var c = go.GetComponent<T>();
                    if (c != null && c.enabled) return c;
                }
            return null;
        }
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// A plain field, so assigning isOn from code fires nothing; Unity's setter invokes
        /// onValueChanged when the value changes.
        /// </summary>
        public bool isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        internal static void Flip(string name)
        {
            var toggle = Button.Active<Toggle>(name);
            if (toggle == null) { Debug.LogError("no toggle named '" + name + "'"); return; }
            toggle.isOn = !toggle.isOn;
            toggle.onValueChanged.Invoke(toggle.isOn);
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        internal static void Type(string name, string text)
        {
            var field = Button.Active<InputField>(name);
            if (field == null) { GUI.pendingType = new[] { name, text }; return; }
            field.text = text;
            field.onEndEdit.Invoke(text);
        }
    }
}

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 800 by 600, whereas Unity reports the actual size of the window.
        /// </summary>
        public static int width { get { return 800; } }
        public static int height { get { return 600; } }
    }

    public class GUIContent
    {
        public string text, tooltip;
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
    }

    /// <summary>Immediate-mode GUI: each control drawn is listed for `show`; a pending console
    /// click or typing is answered by the control with that label or text.</summary>
    public static class GUI
    {
        public static Color color, backgroundColor, contentColor;
        public static string tooltip = "";
        internal static string pendingClick;
        internal static string[] pendingType;
        internal static List<string> lastFrame = new List<string>();
        static List<string> _drawn = new List<string>();

        internal static void BeginFrame()
        {
            color = backgroundColor = contentColor = Color.white;
            tooltip = "";
            _drawn = new List<string>();
        }

        internal static void EndFrame()
        {
            if (pendingClick != null) Debug.LogError("nothing named '" + pendingClick + "' to click");
            if (pendingType != null) Debug.LogError("no field named '" + pendingType[0] + "'");
            pendingClick = null;
            pendingType = null;
            lastFrame = _drawn;
        }

        static void Draw(string control)
        {
            _drawn.Add(control + (color.g < 0.5f ? " (red)" : ""));
        }

        static bool Clicked(string label)
        {
            if (pendingClick != label) return false;
            pendingClick = null;
            return true;
        }

        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text, "")); }
        public static bool Button(Rect position, GUIContent content)
        {
            Draw("Button \"" + content.text + "\"");
            Vector3 m = Input.mousePosition;
            if (m.x >= position.x && m.x <= position.x + position.width && Screen.height - m.y >= position.y && Screen.height - m.y <= position.y + position.height)
                tooltip = content.tooltip;
            // Returns true when a pending console click names this label, whatever the rect and
            // mouse are; Unity's returns true for a mouse click inside the rect.
            return Clicked(content.text);
        }

        public static string TextField(Rect position, string text) { return TextField(position, text, int.MaxValue); }
        public static string TextField(Rect position, string text, int maxLength)
        {
            Draw("TextField \"" + text + "\"");
            if (pendingType == null || pendingType[0] != text) return text;
            string typed = pendingType[1];
            pendingType = null;
            return typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            Draw("Toggle \"" + text + "\" " + (value ? "on" : "off"));
            return Clicked(text) ? !value : value;
        }

        public static void Label(Rect position, string text) { if (!string.IsNullOrEmpty(text)) Draw("Label \"" + text + "\""); }

        internal static void Clear() { pendingClick = null; pendingType = null; lastFrame = new List<string>(); }
    }
}
