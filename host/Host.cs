// The start: builds the game scene, then plays the device's screen and touch from standard input,
// one command a line (look, tap PATH, drag PATH TOPATH, key NAME, wait SECONDS, rotate, pause, resume, quit).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Host
{
    public static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--data")
                Application.persistentDataPath = System.IO.Directory.CreateDirectory(args[i + 1]).FullName;
        Scene.Build();
        string line;
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(Run(line));
        Run("quit");
        return 0;
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "":
                return "";
            case "quit":
                // The app closes: Unity writes PlayerPrefs as it ends.
                PlayerPrefs.Save();
                return "";
            case "look":
                return Look();
            case "tap":
                Transform target = Target(arg);
                if (target == null)
                    return "no " + arg + "\n";
                Vector3 screen = Camera.main.WorldToScreenPoint(target.position);
                Input.Tap(new Vector2(screen.x, screen.y));
                break;
            case "drag":
                string[] paths = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Transform from = paths.Length == 2 ? Target(paths[0]) : null, to = paths.Length == 2 ? Target(paths[1]) : null;
                if (from == null || to == null)
                    return "no " + arg + "\n";
                Vector3 a = Camera.main.WorldToScreenPoint(from.position), b = Camera.main.WorldToScreenPoint(to.position);
                // A touch begins on PATH, moves there over three frames and ends on TOPATH.
                for (int step = 0; step <= 4; step++)
                {
                    Vector3 at = Vector3.Lerp(a, b, step / 3f);
                    Input.SetTouches(new Touch(0, new Vector2(at.x, at.y), step == 0 ? TouchPhase.Began : step < 4 ? TouchPhase.Moved : TouchPhase.Ended));
                    Engine.Frame();
                }
                return "";
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key))
                    return "no key " + arg + "\n";
                Input.PressKey(key);
                break;
            case "wait":
                Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                return "";
            case "rotate":
                bool land = Screen.width > Screen.height;
                Screen.SetDeviceOrientation(land ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft);
                break;
            case "pause":
            case "resume":
                // The app goes to the background or comes back.
                Engine.SetApplicationPaused(parts[0] == "pause");
                break;
            default:
                return "commands: look, tap PATH, drag PATH TOPATH, key NAME, wait SECONDS, rotate, pause, resume, quit\n";
        }
        do
            Engine.Frame();
        while (Input.HasQueuedInput);
        return "";
    }

    /// <summary>What is on screen: each active text, button, card and open popup, with the path that tap takes.</summary>
    public static string Look()
    {
        StringBuilder sb = new StringBuilder();
        Look(GameObject.Find("table").transform, "table", sb);
        // What scripts drew through GUI in the last frame, in screen pixels from the top left.
        foreach (KeyValuePair<Rect, Color> d in GUI.drawn)
            sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "gui {0}x{1} at {2},{3} alpha {4:0.00}\n", d.Key.width, d.Key.height, d.Key.x, d.Key.y, d.Value.a));
        return sb.ToString();
    }

    static void Look(Transform t, string path, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        F2UUIAnimatedPopup popup = t.GetComponent<F2UUIAnimatedPopup>();
        if (popup != null && popup.State != F2UUIAnimatedPopup.PopupState.Hidden)
            sb.Append("popup ").Append(path).Append(": ").Append(popup.State.ToString().ToLower()).Append('\n');
        F2UUIComponent button = (F2UUIComponent)t.GetComponent<F2UUIBaseButton>() ?? t.GetComponent<F2UUICheckBox>();
        if (button != null)
        {
            F2UText label = t.GetComponent<F2UUIBaseButton>() != null ? t.GetComponent<F2UUIBaseButton>().Text : t.Find("text").GetComponent<F2UText>();
            sb.Append("button ").Append(path).Append(": ").Append(label != null ? label.Text : "");
            if (button is F2UUICheckBox && ((F2UUICheckBox)button).IsChecked)
                sb.Append(" [checked]");
            if (button.IsDisabled)
                sb.Append(" [disabled]");
            sb.Append('\n');
            return;
        }
        F2UText text = t.GetComponent<F2UText>();
        if (text != null && !string.IsNullOrEmpty(text.Text))
            sb.Append("text ").Append(path).Append(": ").Append(text.Text.Replace("\n", " ")).Append('\n');
        List<string> cards = new List<string>(), symbols = new List<string>();
        List<Transform> seen = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            GRCardSymbol symbol = c.GetComponent<GRCardSymbol>();
            if (!c.gameObject.activeInHierarchy)
                continue;
            else if (c.GetComponent<GRCard>() != null)
                seen.Add(c);
            else if (symbol != null)
                symbols.Add(Code(symbol.GetComponent<F2UAnimation>().CurrentFrame));
            else
                Look(c, path + "/" + c.name, sb);
        }
        // Cards in the order they are seen: left to right, then back to front.
        seen.Sort((a, b) => a.localPosition.x != b.localPosition.x ? a.localPosition.x.CompareTo(b.localPosition.x) : b.localPosition.z.CompareTo(a.localPosition.z));
        int faceDown = 0;
        foreach (Transform c in seen)
        {
            GRCard card = c.GetComponent<GRCard>();
            if (card.isFlipped)
                cards.Add(Code(card.Data));
            else
                faceDown++;
        }
        if (cards.Count + faceDown > 0)
            sb.Append("cards ").Append(path).Append(": ").Append(string.Join(" ", cards)).Append(faceDown > 0 ? (cards.Count > 0 ? " + " : "") + faceDown + " face down" : "").Append('\n');
        if (symbols.Count > 0)
            sb.Append("symbols ").Append(path).Append(": ").Append(string.Join(" ", symbols)).Append('\n');
    }

    /// <summary>A card as rank and suit letters, e.g. TH for the ten of hearts.</summary>
    public static string Code(GRCardData data)
    {
        return data == null ? "?" : "A23456789TJQK"[(int)data.Rank - 1] + "" + "HSDC"[(int)data.Suit - 1];
    }

    // The symbol animations' frames: a suit every 13 frames from 1, in rank order.
    static string Code(int frame)
    {
        return frame < 1 || frame > 52 ? "?" : Code(new GRCardData((GRCardData.CardSuit)((frame - 1) / 13 + 1), (GRCardData.CardRank)((frame - 1) % 13 + 1)));
    }

    /// <summary>What a touch on a path lands on: a pile (the deck) is touched on its top card, the one nearest the camera.</summary>
    static Transform Target(string path)
    {
        Transform target = Find(path);
        if (target != null && target.GetComponent<F2UUIComponent>() == null)
            foreach (GRCard card in target.GetComponentsInChildren<GRCard>(false))
                if (target.GetComponent<GRCard>() == null || card.transform.position.z < target.position.z)
                    target = card.transform;
        return target;
    }

    /// <summary>The active object at a path of names; a face-up card also answers to its code, and the last match is the one on top.</summary>
    public static Transform Find(string path)
    {
        GameObject root = GameObject.Find(path.Split('/')[0]);
        Transform t = root != null ? root.transform : null;
        string[] names = path.Split('/');
        for (int n = 1; n < names.Length && t != null; n++)
        {
            Transform found = null;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                GRCard card = c.GetComponent<GRCard>();
                if (c.gameObject.activeInHierarchy && (c.name == names[n] || (card != null && card.isFlipped && Code(card.Data) == names[n])))
                    found = c;
            }
            t = found;
        }
        return t;
    }
}
