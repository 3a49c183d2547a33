// Stand-in for the engine's player: builds scene objects the way a scene file holds them (names,
// children in order, components, and the listeners the scene wires).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static class Ui
    {
        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
            => Go(name, parent, active).AddComponent<T>();

        /// <summary>A template ("prefab"): active itself, under an inactive holder, so it never runs.</summary>
        static GameObject holder;

        public static GameObject Template(string name)
        {
            if (!holder) holder = Go("Prefabs", null, false);
            return Go(name, holder.transform);
        }

        /// <summary>Sets a serialized field as the scene file does, private ones too.</summary>
        public static void Wire(object component, string field, object value)
        {
            // Walks up through the base types because Type.GetField with NonPublic returns only
            // private fields declared on that exact type, so a private serialized field inherited
            // from a base class would otherwise not be found.
            for (System.Type t = component.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null) { f.SetValue(component, value); return; }
            }
            // A field name that matches nothing throws here, whereas Unity, when loading a scene,
            // skips serialized data for a field the component no longer has.
            throw new System.ArgumentException(component.GetType().Name + " has no field " + field);
        }

        public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            var t = Add<TextMeshProUGUI>(name, parent);
            t.text = text;
            return t;
        }

        public static Button Button(string name, Transform parent, string label, UnityAction onClick = null)
        {
            var b = Add<Button>(name, parent);
            b.targetGraphic = b.gameObject.AddComponent<Image>();
            if (label != null) Text("Label", b.transform, label);
            if (onClick != null) b.onClick.AddPersistentListener(onClick);
            return b;
        }

        public static TMP_InputField Input(string name, Transform parent, string placeholder = "")
        {
            var field = Add<TMP_InputField>(name, parent);
            field.placeholder = Text("Placeholder", field.transform, placeholder);
            field.textComponent = Text("Text", field.transform, "\u200B");
            return field;
        }

        public static TMP_Dropdown Dropdown(string name, Transform parent, IEnumerable<string> options)
        {
            var d = Add<TMP_Dropdown>(name, parent);
            d.captionText = Text("Label", d.transform);
            d.AddOptions(new List<string>(options));
            return d;
        }

        public static Toggle Toggle(string name, Transform parent, string label)
        {
            var t = Add<Toggle>(name, parent);
            t.graphic = Add<Image>("Checkmark", t.transform);
            Text("Label", t.transform, label);
            return t;
        }
    }
}
