// The start: plays the engine's part. It builds MainScene, runs frames and takes typed commands, one a
// line, from its input (see README.md). After each command it runs frames until nothing waits on the
// network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using EngineHost;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Host.Output += line => Console.WriteLine("  | " + line);
        Commands.Start();
        Console.WriteLine("ready: " + Commands.Show(null).Split('\n').Length + " lines on screen; type show, call, type, ok, cancel, scroll, drag, wait, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            var output = Commands.Run(line);
            if (output.Length > 0) Console.WriteLine(output);
            if (Host.Recorded.Contains("Quit")) break;
        }
    }
}

public static class Commands
{
    /// <summary>Registers the scene builder, loads MainScene and waits until it has settled.</summary>
    public static void Start()
    {
        Host.RegisterScene(Scene.Name, Scene.Build);
        Host.LoadScene(Scene.Name);
        Host.RunUntilIdle();
    }

    /// <summary>Runs one command line, then frames until nothing waits on the network; returns what it prints.</summary>
    public static string Run(string line)
    {
        var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string output = string.Empty;
        switch (parts[0])
        {
            case "show":
                output = Show(parts.Length > 1 ? line.Substring(5).Trim() : null);
                break;
            case "type":
                var field = Find(parts[1]).GetComponent<InputField>();
                field.text = parts.Length > 2 ? parts[2] : string.Empty;
                field.onEndEdit.Invoke(field.text);
                break;
            case "call":
                var rest = parts[2].Split(new[] { ' ' }, 2);
                output = Call(Find(parts[1]), rest[0], rest.Length > 1 ? rest[1] : null);
                break;
            case "ok":
            case "cancel":
                var alert = DialogManager.Open.OfType<DialogAlert>().LastOrDefault();
                if (alert == null) output = "no alert is open";
                else if (parts[0] == "ok") alert.AffirmativeButtonClicked();
                else if (alert.dismissiveButtonText == null) output = "this alert has no cancel button";
                else alert.DismissiveButtonClicked();
                break;
            case "scroll":
                var scrollRect = Find(parts[1]).GetComponent<ScrollRect>();
                scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, float.Parse(parts[2], CultureInfo.InvariantCulture));
                scrollRect.onValueChanged.Invoke(scrollRect.content.anchoredPosition);
                break;
            case "drag":
                float dy = float.Parse(parts[1], CultureInfo.InvariantCulture);
                Host.Mouse(true, 500);
                Host.RunFrame();
                Host.Mouse(true, 500 + dy);
                Host.RunFrame();
                Host.Mouse(false, 500 + dy);
                Host.RunFrame();
                break;
            case "wait":
                float seconds = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f;
                for (float t = 0; t < seconds; t += Host.DeltaTime) Host.RunFrame();
                break;
            default:
                return "unknown command: " + parts[0];
        }
        Host.RunUntilIdle();
        return output;
    }

    /// <summary>Object names from a root joined by '/'; a number picks the n-th child where no child has that name.</summary>
    public static GameObject Find(string path)
    {
        var names = path.Split('/');
        var go = Host.Roots.FirstOrDefault(o => o.name == names[0]);
        foreach (var name in names.Skip(1))
        {
            if (go == null) break;
            var children = Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToList();
            int index;
            go = children.FirstOrDefault(c => c.name == name)
                ?? (int.TryParse(name, out index) && index < children.Count ? children[index] : null);
        }
        if (go == null) throw new ArgumentException("no object at " + path);
        return go;
    }

    /// <summary>What a button's click does: the named public method of a script on the object.</summary>
    static string Call(GameObject go, string method, string argument)
    {
        foreach (var component in go.GetComponents<Component>())
        {
            var m = component.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1));
            if (m == null) continue;
            try
            {
                var arguments = argument == null ? null : new[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                m.Invoke(component, arguments);
            }
            catch (TargetInvocationException e)
            {
                Host.LogException(e.InnerException, component.GetType().Name + "." + method);
            }
            return string.Empty;
        }
        return "no script on " + go.name + " has " + method;
    }

    /// <summary>The active texts, fields, buttons, pictures and radios under the path, then the open dialogs.</summary>
    public static string Show(string path)
    {
        var lines = new List<string>();
        foreach (var root in path == null ? Host.Roots : new[] { Find(path) })
            Describe(root, 0, lines);
        foreach (var dialog in DialogManager.Open)
        {
            var alert = dialog as DialogAlert;
            if (alert != null)
                lines.Add("[alert] " + Plain(alert.bodyText) + "  [" + Plain(alert.affirmativeButtonText) + "]" + (alert.dismissiveButtonText == null ? "" : " [" + Plain(alert.dismissiveButtonText) + "]"));
            else
                lines.Add("[progress] " + Plain(((DialogProgress)dialog).bodyText));
        }
        return string.Join("\n", lines);
    }

    static bool Describe(GameObject go, int depth, List<string> lines)
    {
        if (!go.activeInHierarchy) return false;
        int at = lines.Count;
        var parts = new List<string>();
        foreach (var c in go.GetComponents<Component>())
        {
            if (c is Text && ((Text)c).text.Length > 0) parts.Add("\"" + Plain(((Text)c).text) + "\"");
            if (c is InputField) parts.Add("field [" + ((InputField)c).text + "]");
            if (c is Button) parts.Add(((Button)c).interactable ? "button" : "button (disabled)");
            if (c is RawImage) parts.Add(((RawImage)c).texture == null ? "no picture" : "picture " + ((RawImage)c).texture.width + "x" + ((RawImage)c).texture.height);
            if (c is MaterialRadio) parts.Add(((MaterialRadio)c).isOn ? "(o)" : "( )");
            if (c is MaterialButton) parts.Add("colour " + Hex(((MaterialButton)c).iconColor));
        }
        bool shown = parts.Count > 0;
        for (int i = 0; i < go.transform.childCount; i++)
            shown |= Describe(go.transform.GetChild(i).gameObject, depth + 1, lines);
        if (shown) lines.Insert(at, new string(' ', depth * 2) + go.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : ""));
        return shown;
    }

    static string Plain(string text) { return Regex.Replace(text ?? string.Empty, "<[^>]*>", "").Replace("\n", " / ").Trim(); }

    static string Hex(Color c) { return string.Format("#{0:X2}{1:X2}{2:X2}", (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255), (int)Math.Round(c.b * 255)); }
}
