// The "screen" command: the active objects that show something, with their texts, buttons, toggles, sliders, dropdowns and
// filled bars, whether the cursor shows, what the camera sees of the world (bodies with their position and HP), and the
// AudioSources that are playing with their clip names.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Prints a text snapshot of the running game: a header with the scene, game time and cursor
    /// state, then an indented walk of the active objects under each root, then the visible world
    /// bodies, then each playing audio clip. Walk recurses depth first and asks Describe for one
    /// label per object. PrintWorld folds sprites into the bodies they belong to and sorts them, so
    /// two prints of the same state match.
    /// </summary>
    public static class ScreenPrinter
    {
        public static void Print(TextWriter output)
        {
            output.WriteLine($"== scene {SceneManager.GetActiveScene().name} · {Time.time.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}s · cursor {(Cursor.visible ? "shown" : "hidden")} ==");
            // Read once so each printed line can carry the selected mark; null when there is no
            // EventSystem.
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            foreach (var root in StandIn.Player.Roots())
                Walk(root.transform, 0, selected, output);
            PrintWorld(output);
            // "(loop)" is added only when the playing clip is the source's own looping clip; other
            // clips it plays print without it.
            foreach (var source in Object.FindObjectsOfType<AudioSource>())
                foreach (var clip in source.PlayingClips())
                    output.WriteLine($"~ {source.name} plays \"{clip.name}\"{(source.loop && clip == source.clip ? " (loop)" : "")}");
        }

        /// <summary>The sprites the camera sees outside the UI, one line per body (the nearest object with a Rigidbody2D, else
        /// a collider, else the sprite's own object): its name, position, and HP when it can be damaged.</summary>
        static void PrintWorld(TextWriter output)
        {
            var bodies = new List<GameObject>();
            foreach (var sprite in Object.FindObjectsOfType<SpriteRenderer>())
            {
                // Off-camera sprites and sprites under a Canvas are skipped, since the UI walk
                // already covers the latter.
                if (!sprite.isVisible || sprite.GetComponentInParent<Canvas>() != null) continue;
                Transform body = sprite.transform;
                while (body.parent != null && body.GetComponent<Rigidbody2D>() == null && body.GetComponent<Collider2D>() == null) body = body.parent;
                // If the climb reached the root without meeting a body, the sprite's own object
                // stands in, so a loose sprite still prints.
                if (body.GetComponent<Rigidbody2D>() == null && body.GetComponent<Collider2D>() == null) body = sprite.transform;
                // Several sprites under one body print as a single line.
                if (!bodies.Contains(body.gameObject)) bodies.Add(body.gameObject);
            }
            // Sorting by name and then by x keeps the order fixed from one print to the next.
            foreach (var go in bodies.OrderBy(b => b.name).ThenBy(b => b.transform.position.x))
            {
                var position = go.transform.position;
                // For example, 12.34 HP prints as "hp 12.3" and 20 as "hp 20".
                string hp = go.GetComponent<IDamageable>() is IDamageable d ? $" hp {d.HP:0.#}" : "";
                // Invariant culture keeps the decimal point a dot; stripping "(Clone)" prints
                // spawned objects under their prefab name.
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "* {0} ({1:0.0}, {2:0.0}){3}", go.name.Replace("(Clone)", ""), position.x, position.y, hp));
            }
        }

        static void Walk(Transform t, int depth, GameObject selected, TextWriter output)
        {
            // An inactive object hides its whole subtree.
            if (!t.gameObject.activeInHierarchy) return;
            string line = Describe(t.gameObject, selected);
            if (line != null) output.WriteLine(new string(' ', depth * 2) + line);
            // Only children of a printed object indent further; children of an unprinted container
            // stay at its depth.
            foreach (Transform child in t) Walk(child, line != null ? depth + 1 : depth, selected, output);
        }

        static string Describe(GameObject go, GameObject selected)
        {
            string mark = go == selected ? " <selected>" : "";
            string name = go.name.Replace("(Clone)", "");
            // The first matching check wins: an object with both a Button and a text prints only
            // as a button.
            if (go.GetComponent<Button>() is Button b && b.enabled)
                return $"[button {name}]{(b.IsInteractable() ? "" : " (disabled)")}{mark}";
            if (go.GetComponent<Toggle>() is Toggle tg && tg.enabled)
                return $"[toggle {name} = {(tg.isOn ? "on" : "off")}]{mark}";
            if (go.GetComponent<Slider>() is Slider s && s.enabled)
                return $"[slider {name} = {s.value:0.##}]{mark}";
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown d && d.enabled)
                return $"[dropdown {name} = {(d.options.Count > d.value ? d.options[d.value].text : "")}]{mark}";
            // Only Filled images count as bars; a fillAmount of 0.42 prints "42%". Bars never
            // carry the selected mark.
            if (go.GetComponent<Image>() is Image bar && bar.enabled && bar.type == Image.Type.Filled)
                return $"[bar {name} = {bar.fillAmount * 100f:0}%]";
            if (go.GetComponent<TMP_Text>() is TMP_Text text && text.enabled && !string.IsNullOrWhiteSpace(text.text))
                return $"\"{text.GetParsedText().Replace("\n", " / ")}\"{mark}";
            if (go.GetComponent<Text>() is Text legacy && legacy.enabled && !string.IsNullOrWhiteSpace(legacy.text))
                return $"\"{legacy.text.Replace("\n", " / ")}\"{mark}";
            // A canvas with nothing else to show prints its raw name as a heading, "(Clone)"
            // included.
            if (go.GetComponent<Canvas>() is Canvas c && c.enabled)
                return $"<{go.name}>";
            // Null means the object prints nothing and Walk keeps its depth.
            return null;
        }
    }
}
