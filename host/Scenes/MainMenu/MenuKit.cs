using System.Collections.Generic;
using Main;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Helpers of the MainMenu builders: panels, fields with clear buttons, navigation buttons, string-table entries.
    /// </summary>
    public static class MenuKit
    {
        public const string Table = "BimeoLanguagesTable";

        /// <summary>A panel template: MenuController makes a fresh copy each time its menu is shown.</summary>
        public static GameObject Panel(string name)
        {
            var panel = EngineHost.CreatePrefab(name);
            panel.AddComponent<Image>();
            return panel;
        }

        public static LocalizedString Loc(string key)
        {
            return new LocalizedString(Table, key);
        }

        public static List<LocalizedString> Locs(params string[] keys)
        {
            return new List<LocalizedString>(System.Array.ConvertAll(keys, Loc));
        }

        /// <summary>An input field with a ClearInputField and its clear button (child "Clear").</summary>
        public static TMP_InputField Field(string name, GameObject parent)
        {
            var input = Input(name, parent);
            var clearInput = input.gameObject.AddComponent<ClearInputField>();
            var clear = Button("Clear", input.gameObject, clearInput, nameof(ClearInputField.ClearInput));
            clear.gameObject.SetActive(false);
            Set(clearInput, ("inputField", input), ("clear", clear.gameObject));
            return input;
        }

        /// <summary>
        /// A button that opens the given menu through a ButtonController kept on the canvas, which outlives each
        /// copy of the button's panel, so its 1 s debounce holds across menus.
        /// </summary>
        public static Button NavButton(string name, GameObject parent, GameObject canvas, MenusList next)
        {
            var controller = Add<ButtonController>(canvas, ("nextMenu", next));
            return Button(name, parent, controller, nameof(ButtonController.NextMenu));
        }

        /// <summary>A button with a ButtonController that goes back one menu, keeping the session.</summary>
        public static Button BackButton(GameObject parent, string name = "Back")
        {
            var button = Button(name, parent);
            var controller = button.gameObject.AddComponent<ButtonController>();
            button.onClick.AddPersistentListener(controller, nameof(ButtonController.ChangePatient));
            return button;
        }

        /// <summary>A dropdown whose options a LocalizeCustomDropdown fills.</summary>
        public static TMP_Dropdown LocalizedDropdown(string name, GameObject parent)
        {
            var dropdown = Dropdown(name, parent);
            dropdown.gameObject.AddComponent<Control.Multilanguage.LocalizeCustomDropdown>();
            return dropdown;
        }

        public static List<Sprite> Sprites(string prefix, int count)
        {
            var sprites = new List<Sprite>();
            for (int i = 0; i < count; i++)
            {
                sprites.Add(Sprite(prefix + i));
            }
            return sprites;
        }
    }
}
