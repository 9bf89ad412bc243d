using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: builds the level, then reads one command a line (down KEY, up KEY, press KEY,
/// wait SECONDS, show, quit) and runs the frames.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Level.Load();
        Console.WriteLine("Commands: down KEY, up KEY, press KEY, wait SECONDS, show, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            string error = Run(words);
            if (error != null)
            {
                Console.WriteLine("error: " + error);
            }
        }
    }

    /// <summary>Runs one command; returns a one-line error, or null.</summary>
    private static string Run(string[] words)
    {
        string arg = words.Length == 2 ? words[1] : null;
        switch (words[0])
        {
            case "down":
            case "up":
            case "press":
                if (!Enum.TryParse(arg, true, out KeyCode key) || int.TryParse(arg, out _))
                {
                    return $"'{words[0]}' takes one key name, such as W, E, Return or Space";
                }
                Engine.SetKey(key, words[0] != "up");
                if (words[0] == "press")
                {
                    Engine.Step();
                    Engine.SetKey(key, false);
                }
                return null;
            case "wait":
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0f)
                {
                    return "'wait' takes a number of seconds";
                }
                Engine.Run(seconds);
                return null;
            case "show" when arg == null && words.Length == 1:
                Console.Write(Screen());
                return null;
            default:
                return $"unknown command '{string.Join(' ', words)}'";
        }
    }

    /// <summary>Each active object with more than a bare transform, under its parent.</summary>
    public static string Screen()
    {
        var text = new StringBuilder();
        foreach (GameObject root in Engine.LiveObjects.Where(go => go.transform.parent == null))
        {
            Describe(root.transform, 0, text);
        }
        return text.ToString();
    }

    private static void Describe(Transform t, int depth, StringBuilder text)
    {
        GameObject go = t.gameObject;
        if (!go.activeInHierarchy)
        {
            return;
        }
        bool bare = t is not RectTransform && go.GetComponent<Behaviour>() == null && go.GetComponent<Rigidbody>() == null;
        if (!bare)
        {
            text.Append(new string(' ', depth * 2)).Append(go.name);
            text.Append(t is RectTransform rect
                ? F($" at x {rect.anchoredPosition.x:0.00} y {rect.anchoredPosition.y:0.00}")
                : F($" at x {t.position.x:0.00} z {t.position.z:0.00}"));
            if (go.GetComponent<Rigidbody>() != null || go.GetComponent<UnityEngine.AI.NavMeshAgent>() != null)
            {
                text.Append(F($" facing x {t.forward.x:0.00} z {t.forward.z:0.00}"));
            }
            if (go.GetComponent<TextMeshProUGUI>() is { } label)
            {
                text.Append($" text \"{label.text}\"");
            }
            if (go.GetComponent<Image>() is { } image)
            {
                text.Append(F($" colour {image.color}"));
            }
            if (go.GetComponent<Animator>() is { } animator)
            {
                text.Append($" triggers [{string.Join(", ", animator.Triggers)}]");
                text.Append($" bools [{string.Join(", ", animator.Bools.Select(b => $"{b.Key}={b.Value}"))}]");
            }
            if (go.GetComponent<KidController>() is { Data: not null } kid)
            {
                text.Append($" wears [{string.Join(", ", kid.Data.WornParts.Select(p => $"{p.Key}={p.Value}"))}]");
            }
            text.AppendLine();
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Describe(t.GetChild(i), bare ? depth : depth + 1, text);
        }
    }

    private static string F(FormattableString s) => s.ToString(CultureInfo.InvariantCulture);
}
