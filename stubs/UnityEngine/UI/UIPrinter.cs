// Stand-in for the uGUI screen: prints live texts and buttons when they change, and takes "click <button>" and "type <text>" input lines.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;

namespace UnityEngine.UI
{
    internal static class UIPrinter
    {
        private static readonly Dictionary<Component, string> s_Shown = new Dictionary<Component, string>();

#pragma warning disable CA2255 // the screen is part of the engine, installed when its assembly loads
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Install()
        {
            EngineLoop.AfterFrame += Print;
            EngineLoop.InputHandlers.Add(Take);
        }

        private static IEnumerable<Behaviour> Live() =>
            GameObject.AllInScenes().Where(g => g.activeInHierarchy).SelectMany(g => g.Components)
                .OfType<Behaviour>().Where(c => c.isActiveAndEnabled && (c is Button || c is TMP_InputField || c is TextMeshProUGUI && c.GetComponentInParent<Selectable>() == null));

        private static string Label(Component c) => c.GetComponentInChildren<TextMeshProUGUI>()?.text ?? c.name;

        private static string Show(Behaviour c) => c switch
        {
            Button b => $"[{Label(b)}]" + (b.interactable ? "" : " (disabled)"),
            TMP_InputField f => $"{f.name}: [{f.text}]",
            _ => ((TextMeshProUGUI)c).text
        };

        private static void Print()
        {
            var live = Live().ToList();
            foreach (var gone in s_Shown.Keys.Except(live).ToList()) s_Shown.Remove(gone);
            foreach (var c in live)
            {
                var text = Show(c);
                if (s_Shown.TryGetValue(c, out var last) && last == text) continue;
                s_Shown[c] = text;
                Debug.Sink("[UI] " + text);
            }
        }

        private static bool Take(string line)
        {
            if (line.StartsWith("type "))
            {
                var field = Live().OfType<TMP_InputField>().FirstOrDefault(f => f.interactable);
                if (field != null) field.text = line.Substring(5);
                else Debug.Sink("(no input field)");
                return true;
            }
            if (!line.StartsWith("click ")) return false;
            var name = line.Substring(6).Trim();
            var button = Live().OfType<Button>().FirstOrDefault(b => b.interactable && (Label(b) == name || b.name == name));
            if (button != null) button.onClick.Invoke();
            else Debug.Sink($"(no live button: {name})");
            return true;
        }
    }
}
