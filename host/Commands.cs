/*
 * Parses and runs one typed command line against the live object tree. Each line splits into a
 * verb, an object path and the rest. Paths resolve through EngineHost.Find, and Get then looks up
 * the component the verb needs. Bad input is reported on the console rather than thrown, and
 * exceptions from the invoked components are logged, so the caller's loop keeps going. Only wait
 * returns a nonzero delay; show walks objects recursively and prints any chart below its object's
 * line.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using ChartUtil;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The typed commands of the host (click, type, select, toggle, key, show, wait, quit).
    /// </summary>
    public static class Commands
    {
        /// <summary>Runs one command line; returns how many seconds of frames should run before the next one.</summary>
        public static float Execute(string line, out bool quit)
        {
            // quit must be assigned on every path because it is an out parameter; only the quit
            // verb sets it true.
            quit = false;
            line = line.Trim();
            // A blank line is skipped without echo and asks for no wait, so empty input lines cost
            // nothing.
            if (line.Length == 0)
            {
                return 0;
            }
            Console.WriteLine("> " + line);
            // Splitting into at most three pieces keeps the inner spaces of the last piece: "type
            // Login/Username hello world" gives arg "Login/Username" and rest "hello world".
            string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // arg is null when the verb stands alone, which wait, key, show and Find each treat as
            // missing input.
            string arg = parts.Length > 1 ? parts[1] : null;
            string rest = parts.Length > 2 ? parts[2] : "";
            try
            {
                switch (parts[0])
                {
                    case "quit":
                        quit = true;
                        break;
                    case "wait":
                        // Invariant culture makes "0.5" parse the same on every machine; a missing
                        // or bad number falls through to the error and a wait of 0.
                        if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                        {
                            return seconds;
                        }
                        Console.WriteLine("error: wait needs a number of seconds");
                        break;
                    case "key":
                        // Only the return key is mapped; any other name prints an error.
                        if (arg == "return")
                        {
                            EngineHost.PressKey(KeyCode.Return);
                        }
                        else
                        {
                            Console.WriteLine("error: unknown key " + arg);
                        }
                        break;
                    case "show":
                        // With no path every root is printed; with a path that names nothing, Find
                        // has already printed the error.
                        if (arg == null)
                        {
                            foreach (var root in EngineHost.Roots())
                            {
                                Show(root, root.name);
                            }
                        }
                        else if (Find(arg) is GameObject target)
                        {
                            Show(target, arg);
                        }
                        break;
                    case "click":
                        Click(arg);
                        break;
                    case "type":
                        if (Get<TMP_InputField>(arg) is TMP_InputField input)
                        {
                            // An empty rest clears the field.
                            input.text = rest;
                        }
                        break;
                    case "select":
                        if (Get<TMP_Dropdown>(arg) is TMP_Dropdown dropdown)
                        {
                            // rest is an option index, not its text: with three options only 0, 1
                            // and 2 are accepted, and "3" prints "(0..2)".
                            if (int.TryParse(rest, out int index) && index >= 0 && index < dropdown.options.Count)
                            {
                                dropdown.value = index;
                            }
                            else
                            {
                                Console.WriteLine($"error: {arg} has no option '{rest}' (0..{dropdown.options.Count - 1})");
                            }
                        }
                        break;
                    case "toggle":
                        if (Get<Toggle>(arg) is Toggle toggle)
                        {
                            // Anything but exactly "on" or "off" is rejected and the toggle keeps
                            // its state.
                            if (rest == "on" || rest == "off")
                            {
                                toggle.isOn = rest == "on";
                            }
                            else
                            {
                                Console.WriteLine("error: toggle needs on or off");
                            }
                        }
                        break;
                    default:
                        Console.WriteLine("error: unknown command " + parts[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown by invoked listeners or setters are logged instead of
                // escaping, so one failing command does not end the host loop.
                Debug.LogError(e.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Clicks by invoking onClick directly, but only when the button is active in the hierarchy
        /// and interactable; an inactive button is reported as inactive even if it is also not
        /// interactable.
        /// </summary>
        static void Click(string path)
        {
            if (Get<Button>(path) is not Button button)
            {
                return;
            }
            if (!button.gameObject.activeInHierarchy)
            {
                Console.WriteLine($"error: {path} is not active");
            }
            else if (!button.interactable)
            {
                Console.WriteLine($"error: {path} is not interactable");
            }
            else
            {
                button.onClick.Invoke();
            }
        }

        static GameObject Find(string path)
        {
            // A missing path, as in "click" with no argument, is treated like an unknown object
            // and reported.
            var go = path == null ? null : EngineHost.Find(path);
            if (go == null)
            {
                Console.WriteLine("error: no object at " + path);
            }
            return go;
        }

        /// <summary>
        /// Prints one error for whichever step fails, a missing object or a missing component, and
        /// returns null in both cases.
        /// </summary>
        static T Get<T>(string path) where T : Component
        {
            var go = Find(path);
            if (go == null)
            {
                return null;
            }
            var component = go.GetComponent<T>();
            if (component == null)
            {
                Console.WriteLine($"error: {path} has no {typeof(T).Name}");
            }
            return component;
        }

        /// <summary>Prints each active object under go with its full path and what it shows.</summary>
        static void Show(GameObject go, string path)
        {
            // An inactive object is skipped together with its whole subtree, since its children
            // cannot be active in the hierarchy either.
            if (!go.activeInHierarchy)
            {
                return;
            }
            var line = new StringBuilder(path);
            if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI label)
            {
                line.Append($"  \"{label.text}\"");
            }
            if (go.GetComponent<TMP_InputField>() is TMP_InputField input)
            {
                line.Append($"  input=\"{input.text}\"");
            }
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
            {
                // An out-of-range value, such as 0 on a dropdown without options, prints an empty
                // caption instead of indexing past the list.
                string caption = dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "";
                line.Append($"  dropdown={dropdown.value} \"{caption}\"");
            }
            if (go.GetComponent<Toggle>() is Toggle toggle)
            {
                line.Append(toggle.isOn ? "  toggle=on" : "  toggle=off");
            }
            if (go.GetComponent<Button>() is Button button)
            {
                line.Append(button.interactable ? "  [button]" : "  [button off]");
            }
            // Only images worth reporting appear: one with a sprite, a disabled one or a tinted
            // one; a plain enabled white image without a sprite is left out.
            if (go.GetComponent<Image>() is Image image && (image.sprite != null || !image.enabled || !image.color.Equals(Color.white)))
            {
                var c = image.color;
                // Channels are scaled from 0..1 to 0..255 and rounded, so a red of 0.2 prints as
                // 51.
                line.Append($"  image={image.sprite?.name ?? "-"} rgb({c.r * 255:0},{c.g * 255:0},{c.b * 255:0}){(image.enabled ? "" : " off")}");
            }
            Console.WriteLine(line);
            // Chart lines come after the object's own line and before its children, indented
            // beneath it.
            if (go.GetComponent<ChartData>() is ChartData chart)
            {
                ShowChart(chart, go.GetComponent<ChartOptions>());
            }
            // Children are visited in transform order, each with the path extended by "/" and its
            // name, so every printed path names the object from its root.
            foreach (Transform child in go.transform)
            {
                Show(child.gameObject, path + "/" + child.name);
            }
        }

        /// <summary>Prints a chart's titles, categories and shown series; a point shows its x where no category names it.</summary>
        static void ShowChart(ChartData chart, ChartOptions options)
        {
            // Titles need options; each empty title is skipped.
            if (options != null)
            {
                foreach (var (name, title) in new[] { ("title", options.title.mainTitle), ("x", options.xAxis.title), ("y", options.yAxis.title) })
                {
                    if (!string.IsNullOrEmpty(title))
                    {
                        Console.WriteLine($"    {name}: \"{title}\"");
                    }
                }
            }
            if (chart.categories.Count > 0)
            {
                Console.WriteLine("    categories: " + string.Join(", ", chart.categories));
            }
            foreach (var series in chart.series.Where(s => s.show))
            {
                // Points that have a category print only their value; later ones print x:value, so
                // with categories A and B, three points print like "5, 7, 2:9".
                var points = series.data.Select((d, i) => i < chart.categories.Count ? Number(d.value) : Number(d.x) + ":" + Number(d.value));
                Console.WriteLine($"    series \"{series.name}\": " + string.Join(", ", points));
            }
        }

        static string Number(float value)
        {
            // At most three decimals in invariant culture: 1.23456 prints "1.235" and 2 prints
            // "2".
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
