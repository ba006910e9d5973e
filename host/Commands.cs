// The player's input as typed commands (shared/DESIGN.md): wait, frames, press, move, click, screen, quit; and bind (the key an
// interactive rebinding waits for), type (into the selected input field), clicklabel (a button by its label), and Muxy's side:
// muxy (the PIN the Muxy extension gives the streamer), viewer (a stream viewer uses an action).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; false when the program should stop (quit, or the game quit).</summary>
        public static bool Run(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            string arg = parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "wait":
                    StandIn.Player.Seconds(ParseFloat(arg, 1f));
                    break;
                case "frames":
                    StandIn.Player.Frames((int)ParseFloat(arg, 1f));
                    break;
                case "press":
                    if (!StandIn.InputDriver.Press(arg)) output.WriteLine($"nothing takes '{arg}' now");
                    StandIn.Player.Frames(2);
                    break;
                case "move":
                    if (parts.Length < 3) { output.WriteLine("usage: move <x> <y>"); break; }
                    StandIn.InputDriver.Move(new Vector2(ParseFloat(parts[1], 0f), ParseFloat(parts[2], 0f)));
                    StandIn.Player.Frames(1);
                    break;
                case "click":
                    ClickFound(b => b.name.Replace("(Clone)", "") == arg, $"no active button named '{arg}'", output);
                    break;
                case "screen":
                    ScreenPrinter.Print(output);
                    break;
                case "quit":
                    return false;
                case "bind":
                    StandIn.InputDriver.Bind(arg);
                    StandIn.Player.Frames(2);
                    break;
                case "type":
                    var field = EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null
                        ? EventSystem.current.currentSelectedGameObject.GetComponent<TMPro.TMP_InputField>() : null;
                    if (field == null) { output.WriteLine("no input field is selected"); break; }
                    field.text = arg;
                    StandIn.Player.Frames(1);
                    break;
                case "clicklabel":
                    ClickFound(b => b.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text.StartsWith(arg, StringComparison.OrdinalIgnoreCase)),
                        $"no active button labelled '{arg}'", output);
                    break;
                case "muxy":
                    StandIn.MuxyViewer.AcceptPin(arg);
                    output.WriteLine($"Muxy: the extension shows the streamer the PIN {arg}");
                    break;
                case "viewer":
                    if (parts.Length < 3) { output.WriteLine("usage: viewer <action id> <name>"); break; }
                    Viewer(parts[1], parts[2], output);
                    break;
                default:
                    output.WriteLine($"unknown command '{parts[0]}' (wait, frames, press, move, click, screen, quit, bind, type, clicklabel, muxy, viewer)");
                    break;
            }
            return !StandIn.Player.QuitRequested;
        }

        static float ParseFloat(string s, float fallback) =>
            float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : fallback;

        /// <summary>A pointer click on the first active Button that matches (its name, or a text under it): the left mouse button
        /// goes down in the frame before, as the player's hand does.</summary>
        static void ClickFound(Func<Button, bool> match, string notFound, TextWriter output)
        {
            StandIn.InputDriver.Press("Mouse0");
            StandIn.Player.Frames(1);
            var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.isActiveAndEnabled && match(b));
            if (button == null) output.WriteLine(notFound);
            else Click(button);
            StandIn.Player.Frames(1);
        }

        /// <summary>A stream viewer uses a Muxy action; after the frames the game takes to act on it, prints whether the game
        /// accepted or refunded it, with its description.</summary>
        static void Viewer(string actionId, string name, TextWriter output)
        {
            int accepted = StandIn.MuxyViewer.Accepted.Count, refunded = StandIn.MuxyViewer.Refunded.Count;
            if (!StandIn.MuxyViewer.UseAction(actionId, name))
            {
                output.WriteLine($"Muxy: no linked game offers '{actionId}' now");
                return;
            }
            StandIn.Player.Frames(2);
            foreach (var (used, description) in StandIn.MuxyViewer.Accepted.Skip(accepted))
                output.WriteLine($"Muxy: {used.Username}'s {used.ActionID} accepted: {description}");
            foreach (var (used, description) in StandIn.MuxyViewer.Refunded.Skip(refunded))
                output.WriteLine($"Muxy: {used.Username}'s {used.ActionID} refunded: {description}");
        }

        /// <summary>A pointer click on a button (the mouse's left button went down in the frame before): the pointer enters it,
        /// presses (which selects it), lets go and clicks, as the EventSystem sends them.</summary>
        public static void Click(Button button)
        {
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            data.pointerEnter = button.gameObject;
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerEnterHandler);
            data.pointerPress = button.gameObject;
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerClickHandler);
        }
    }
}
