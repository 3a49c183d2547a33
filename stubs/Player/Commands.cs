// Stand-in for the engine's player: the commands a person types (show, click, hover, type, pick,
// toggle, press, drag, release, key, wait, quit), carried out on the scene's objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public class Commands
    {
        readonly TextWriter output;
        GameObject hovered, pressed, selected;
        Vector2 pressPoint;

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>
        /// Finds an active object by its path from a root, e.g. "Canvas/Login/Email"; "name[i]" takes
        /// the i-th of the active siblings with that name (from 0).
        /// </summary>
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = EngineLoop.Roots.Select(r => r.transform);
            Transform current = null;
            foreach (string part in path.Trim('/').Split('/'))
            {
                int bracket = part.EndsWith("]") ? part.LastIndexOf('[') : -1;
                string name = bracket > 0 ? part.Substring(0, bracket) : part;
                int index = bracket > 0 ? int.Parse(part.Substring(bracket + 1, part.Length - bracket - 2)) : 0;
                current = level.Where(t => t.name == name && t.gameObject.activeSelf).ElementAtOrDefault(index);
                if (current == null) return null;
                level = current.Cast<Transform>();
            }
            return current.gameObject.activeInHierarchy ? current.gameObject : null;
        }

        /// <summary>Carries out one command line; returns the seconds to wait after it (for "wait").</summary>
        public float Execute(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return 0;
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "show": Show(rest); return 0;
                case "wait": return float.Parse(rest, CultureInfo.InvariantCulture);
                case "click": Click(Need(rest)); return 0;
                case "hover": Hover(Need(rest)); return 0;
                case "type": Type(Need(words[1]), rest.Substring(words[1].Length).TrimStart()); return 0;
                case "pick": Need(words[1]).GetComponent<TMP_Dropdown>().value = int.Parse(words[2]); return 0;
                case "toggle": Need(words[1]).GetComponent<Toggle>().isOn = words[2] == "on"; return 0;
                case "press": Press(Need(words[1]), Point(words[2], words[3])); return 0;
                case "drag": Drag(Point(words[1], words[2])); return 0;
                case "release": Release(); return 0;
                case "pinch": Pinch(Point(words[1], words[2]), Point(words[3], words[4])); return 0;
                default: output.WriteLine("Unknown command: " + words[0]); return 0;
            }
        }

        GameObject Need(string path) => Find(path) ?? throw new ArgumentException("No active object at " + path);

        static Vector2 Point(string x, string y) => new Vector2(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture));

        static PointerEventData Pointer(Vector2 position) => new PointerEventData(null) { position = position, pressPosition = position };

        static void Send<T>(GameObject target, Action<T> call) where T : class
        {
            // Events reach only the enabled handlers on the target itself, unlike Unity's event
            // system, which sends pointer down, click and drag events up the parents to the first
            // object that handles them, and enter and exit to the parents as well.
            foreach (T handler in target.GetComponents<Behaviour>().Where(b => b.enabled).OfType<T>().ToList()) call(handler);
        }

        static void Trigger(GameObject target, EventTriggerType type, BaseEventData data)
        {
            EventTrigger trigger = target.GetComponent<EventTrigger>();
            if (trigger) trigger.Fire(type, data);
        }

        /// <summary>A click: pointer down and up, then the click (an input field takes the focus).</summary>
        void Click(GameObject target)
        {
            PointerEventData data = Pointer(Input.mousePosition);
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Trigger(target, EventTriggerType.PointerDown, data);
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Trigger(target, EventTriggerType.PointerUp, data);
            // The press takes the selection, as the event system does: a field selected before loses it.
            if (selected && selected != target) selected.GetComponent<TMP_InputField>()?.DeactivateInputField();
            selected = target;
            TMP_InputField field = target.GetComponent<TMP_InputField>();
            if (field && field.interactable) field.ActivateInputField();
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Trigger(target, EventTriggerType.PointerClick, data);
        }

        void Hover(GameObject target)
        {
            PointerEventData data = Pointer(Input.mousePosition);
            if (hovered && hovered != target)
            {
                Send<IPointerExitHandler>(hovered, h => h.OnPointerExit(data));
                Trigger(hovered, EventTriggerType.PointerExit, data);
            }
            hovered = target;
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
            Trigger(target, EventTriggerType.PointerEnter, data);
        }

        /// <summary>Typing replaces the field's text, then the edit ends (the field loses the focus).</summary>
        static void Type(GameObject target, string text)
        {
            TMP_InputField field = target.GetComponent<TMP_InputField>();
            field.ActivateInputField();
            field.text = text;
            field.caretPosition = text.Length;
            field.DeactivateInputField();
        }

        void Press(GameObject target, Vector2 position)
        {
            // Unity's Input.mousePosition is read-only and Input has no SetMouseButton; this
            // player moves the pointer and holds the button itself.
            Input.mousePosition = position;
            Input.SetMouseButton(0, true);
            pressed = target;
            pressPoint = position;
            PointerEventData data = Pointer(position);
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Trigger(target, EventTriggerType.PointerDown, data);
            // OnBeginDrag is sent on the press itself, unlike Unity's event system, which sends it
            // only once the pointer has moved past the drag threshold.
            Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
        }

        void Drag(Vector2 position)
        {
            PointerEventData data = Pointer(position);
            data.delta = position - (Vector2)Input.mousePosition;
            Input.mousePosition = position;
            if (pressed) Send<IDragHandler>(pressed, h => h.OnDrag(data));
        }

        /// <summary>Two fingers on the screen at these points (a second pinch moves them; release lifts them).</summary>
        static void Pinch(Vector2 first, Vector2 second)
            => Input.SetTouches(new Touch { fingerId = 0, position = first }, new Touch { fingerId = 1, position = second });

        void Release()
        {
            Input.SetTouches();
            Input.SetMouseButton(0, false);
            if (!pressed) return;
            PointerEventData data = Pointer(Input.mousePosition);
            Send<IEndDragHandler>(pressed, h => h.OnEndDrag(data));
            Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            Trigger(pressed, EventTriggerType.PointerUp, data);
            // Let go where it was pressed: that is a click there.
            if (data.position == pressPoint) Send<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            pressed = null;
        }

        /// <summary>The active objects under path (or every root), one a line, indented by depth.</summary>
        void Show(string path)
        {
            if (path != "")
            {
                GameObject target = Find(path);
                if (target == null) output.WriteLine("(nothing active at " + path + ")");
                else Show(target.transform, 0);
                return;
            }
            foreach (GameObject root in EngineLoop.Roots.Where(r => r.activeSelf)) Show(root.transform, 0);
        }

        void Show(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf || (t.GetComponent<TMP_Text>() && t.parent != null && t.parent.GetComponent<TMP_InputField>())) return;
            var twins = t.parent == null ? new List<Transform>() : t.parent.Cast<Transform>().Where(c => c.name == t.name && c.gameObject.activeSelf).ToList();
            string index = twins.Count > 1 ? "[" + twins.IndexOf(t) + "]" : "";
            output.WriteLine(new string(' ', depth * 2) + t.name + index + Describe(t.gameObject));
            foreach (Transform child in t) Show(child, depth + 1);
        }

        static string Describe(GameObject go)
        {
            string d = "";
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_InputField f: d += " [input \"" + f.text + "\"]"; break;
                    case TMP_Dropdown dd: d += " [pick " + dd.value + (dd.value < dd.options.Count ? " \"" + dd.options[dd.value].text + "\"" : "") + "]"; break;
                    case Toggle tg: d += tg.isOn ? " [on]" : " [off]"; break;
                    case TMP_Text text: d += " \"" + text.text + "\"" + Colour(text.color); break;
                    case Image img when img.color != Color.white: d += " image" + Colour(img.color); break;
                    case RawImage raw: d += raw.texture ? " [photo " + raw.texture.width + "x" + raw.texture.height + "]" : " [no photo]"; break;
                    case SpriteRenderer sr: d += " sprite" + (sr.sprite ? " " + sr.sprite.name : "") + Colour(sr.color); break;
                }
                if (c is Selectable s && !s.interactable) d += " (disabled)";
            }
            return d;
        }

        static string Colour(Color c) => c == Color.white ? "" : " #" + ColorUtility(c);

        static string ColorUtility(Color c)
        {
            Color32 c32 = c;
            return c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2") + (c32.a == 255 ? "" : c32.a.ToString("X2"));
        }
    }
}
