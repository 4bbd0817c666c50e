/*
 * Builds objects and components in code the way scene data would hold them. Obj creates and
 * parents an object; Add and Set assign component fields by name through EngineHost.SetField. The
 * widget helpers combine these with the matching TMP and UI components and return the component
 * for further wiring.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Small helpers the scene builders use to make objects the way a scene file would hold them.
    /// </summary>
    public static class SceneKit
    {
        public static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                // Passing false keeps the local transform as created instead of adjusting it to
                // preserve a world position.
                go.transform.SetParent(parent.transform, false);
            }
            // Passing active false leaves the object inactive, as Boot does for its loading
            // overlay.
            go.SetActive(active);
            return go;
        }

        /// <summary>Adds a component and sets its fields by name, as the scene loader would.</summary>
        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            Set(component, fields);
            return component;
        }

        public static void Set(object target, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields)
            {
                // Fields are applied one at a time, in the order given.
                EngineHost.SetField(target, field, value);
            }
        }

        public static TextMeshProUGUI Text(string name, GameObject parent, string text = "")
        {
            var label = Obj(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>A button; when a target and method are given it is wired as a persistent (scene) listener.</summary>
        public static Button Button(string name, GameObject parent, UnityEngine.Object target = null, string method = null)
        {
            var go = Obj(name, parent);
            // Every button gets an Image on its own object.
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            // Without a target the button gets no listener; callers wire it themselves or leave it
            // without one.
            if (target != null)
            {
                button.onClick.AddPersistentListener(target, method);
            }
            return button;
        }

        public static TMP_InputField Input(string name, GameObject parent)
        {
            return Obj(name, parent).AddComponent<TMP_InputField>();
        }

        public static TMP_Dropdown Dropdown(string name, GameObject parent, params string[] options)
        {
            var go = Obj(name, parent);
            var dropdown = go.AddComponent<TMP_Dropdown>();
            // The caption is a child text named Label, set before the options so RefreshShownValue
            // below can write the current option into it.
            dropdown.captionText = Text("Label", go);
            // The options list is replaced, not appended to, so only the given names are offered;
            // with none, the dropdown is empty.
            dropdown.options = new List<TMP_Dropdown.OptionData>();
            foreach (var option in options)
            {
                dropdown.options.Add(new TMP_Dropdown.OptionData(option));
            }
            dropdown.RefreshShownValue();
            return dropdown;
        }

        public static Toggle Toggle(string name, GameObject parent, bool isOn = false)
        {
            var toggle = Obj(name, parent).AddComponent<Toggle>();
            toggle.isOn = isOn;
            return toggle;
        }

        public static Image Image(string name, GameObject parent)
        {
            return Obj(name, parent).AddComponent<Image>();
        }

        /// <summary>A blank sprite standing in for missing art.</summary>
        public static Sprite Sprite(string name)
        {
            return new Sprite { name = name };
        }
    }
}
