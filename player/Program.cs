/*
 * Drives the player from standard input. Main registers all scenes and prefabs, loads a first
 * scene and runs the engine until idle. It then hands each input line to Commands.Execute until
 * Execute returns false, a quit is requested or input ends. Execute splits a line into a verb and
 * an argument, dispatches it, and after most commands runs the engine until idle. Show walks the
 * hierarchy through Print and Describe. Find and Tap resolve '/' paths through the same Label
 * naming that Show prints, so the names in show output are the names Find matches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: registers the scenes and prefabs, loads "Title" (else the first scene), then runs the commands
/// read from standard input (a terminal or a pipe) until "quit" or the end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Registration must come first, because the scene lookup below reads RegisteredScenes,
        // which the Register methods called here fill.
        Registry.RegisterAll();
        // With no "Title" registered, the first registered name is used; with no scenes at all,
        // first is null and nothing is loaded.
        string first = SceneManager.RegisteredScenes.Contains("Title") ? "Title" : SceneManager.RegisteredScenes.FirstOrDefault();
        if (first != null)
            SceneManager.LoadScene(first);
        // Lets the first scene build and start before any command is read, so the first show
        // already sees it.
        EngineLoop.RunUntilIdle();
        string line;
        // The quit check comes before the read, so a quit raised by the game stops the loop
        // without waiting for another line; ReadLine gives null at the end of input.
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            if (!Commands.Execute(line, Console.Out))
                break;
    }
}

/// <summary>
/// The player's commands: show [path], tap &lt;path&gt; [option], key &lt;KeyCode&gt;, frames N, wait S, scene &lt;name&gt;, quit.
/// Paths are '/'-separated names from a root ("Lobby/Canvas/ButtonOK"); "Name#2" is the third sibling of that name;
/// a path that matches no root is looked up as the end of a path.
/// </summary>
public static class Commands
{
    /// <summary>Runs one command line, then frames until idle; false for quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with '#' are ignored and keep the loop going, with no
        // frames run.
        if (parts.Length == 0 || parts[0].StartsWith("#"))
            return true;
        // The rest of the line stays one string, so "tap A B 2" gives the verb "tap" and the
        // argument "A B 2"; Trim drops any spaces left around it.
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        // This value is passed to RunUntilIdle after the command; frames and wait lower it to 1
        // because they have already run the engine by their own count.
        int settle = 60;
        try
        {
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "show":
                    // show only reads the hierarchy, so it returns without running any frames.
                    output.Write(Show(arg));
                    return true;
                case "tap":
                    // Tap gives null on success, otherwise a line to print; the engine settles
                    // after the tap either way.
                    string error = Tap(arg);
                    if (error != null)
                        output.WriteLine(error);
                    break;
                case "key":
                    // IsDefined rejects numeric strings that parse but name no KeyCode member,
                    // such as "99999".
                    if (Enum.TryParse(arg, true, out KeyCode key) && Enum.IsDefined(key))
                        Input.PressKey(key);
                    else
                        output.WriteLine("error: unknown key " + arg);
                    break;
                case "frames":
                    // A non-number, or a missing argument (which arrives as ""), throws a
                    // FormatException, caught below.
                    EngineLoop.RunFrames(int.Parse(arg));
                    settle = 1;
                    break;
                case "wait":
                    // InvariantCulture makes "0.5" mean half a second whatever the machine's
                    // locale.
                    EngineLoop.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
                    settle = 1;
                    break;
                case "scene":
                    SceneManager.LoadScene(arg);
                    break;
                default:
                    // An unknown verb prints the list of known verbs and runs no frames.
                    output.WriteLine("error: unknown command " + parts[0] + " (show, tap, key, frames, wait, scene, quit)");
                    return true;
            }
        }
        catch (FormatException)
        {
            // Returning here skips the settle run, so a bad number advances no time.
            output.WriteLine("error: " + parts[0] + " needs a number");
            return true;
        }
        EngineLoop.RunUntilIdle(settle);
        // If a command ended the game, for instance through a tap, this is false and Main's loop
        // stops.
        return !Application.QuitRequested;
    }

    /// <summary>The hierarchy (or the object at path), one object per line, indented; an inactive object is one
    /// line "Name (inactive)" without its children.</summary>
    public static string Show(string path = "")
    {
        var sb = new StringBuilder();
        if (path.Length > 0)
        {
            GameObject go = Find(path);
            // A path that finds nothing gives one error line instead of the tree.
            if (go == null)
                return "error: no object at " + path + "\n";
            Print(go.transform, 0, sb);
        }
        else
            foreach (Transform root in Roots())
                Print(root, 0, sb);
        return sb.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder sb)
    {
        // An object hidden in the hierarchy is skipped along with all of its children.
        if ((t.gameObject.hideFlags & HideFlags.HideInHierarchy) != 0)
            return;
        sb.Append(' ', depth * 2).Append(Label(t));
        // This uses activeSelf, so an inactive object prints one line and its subtree is never
        // visited.
        if (!t.gameObject.activeSelf)
        {
            sb.Append(" (inactive)\n");
            return;
        }
        // Each component appends its own suffix, in component order; for example, an object with
        // an Image and a Button prints " [sprite] (button)".
        foreach (Component c in t.GetComponents<Component>())
            sb.Append(Describe(c));
        sb.Append('\n');
        // Each level of children is indented two more spaces, so depth 2 gives four spaces.
        foreach (Transform child in t)
            Print(child, depth + 1, sb);
    }

    static string Describe(Component c)
    {
        // Disabled Text, Image, RawImage and Animator components, and silent AudioSources, add
        // nothing. Button, Toggle, Slider, Dropdown and InputField are described even when
        // disabled.
        switch (c)
        {
            case Text t when t.enabled:
                // A line break becomes a backslash followed by n, so each object stays on one
                // output line.
                return " \"" + t.text.Replace("\n", "\\n") + "\"" + (t.font != null ? " font=" + t.font.name : "");
            case Image i when i.enabled && i.sprite != null:
                return " [" + i.sprite.name + "]";
            case RawImage r when r.enabled && r.texture != null:
                return " [" + r.texture.name + "]";
            case Button b:
                return b.IsInteractable() ? " (button)" : " (button) (disabled)";
            case Toggle t:
                return t.isOn ? " on" : " off";
            case Slider s:
                return " value=" + s.value.ToString("0.###", CultureInfo.InvariantCulture);
            case Dropdown d:
                // The bounds check keeps an out-of-range value to a bare number: value 3 with two
                // options prints just "value=3".
                return " value=" + d.value + (d.value < d.options.Count ? " \"" + d.options[d.value].text + "\"" : "");
            case InputField f:
                return " input=\"" + f.text + "\"";
            case Animator a when a.enabled:
                return " state=" + a.StateName;
            case AudioSource a when a.isPlaying:
                return " playing=" + a.clip.name;
            default:
                return "";
        }
    }

    /// <summary>
    /// The true argument includes inactive objects, so inactive roots are still shown and can still
    /// be found.
    /// </summary>
    static IEnumerable<Transform> Roots() => UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null);

    /// <summary>
    /// Root objects count as siblings of one another, so two roots with the same name are numbered
    /// too.
    /// </summary>
    static IEnumerable<Transform> Siblings(Transform t) => t.parent != null ? t.parent.Cast<Transform>() : Roots();

    static string Label(Transform t)
    {
        var same = Siblings(t).Where(s => s.name == t.name).ToList();
        // The index is zero-based among same-named siblings: three "Item" children are Item#0,
        // Item#1 and Item#2, while a unique name gets no suffix.
        return same.Count > 1 ? t.name + "#" + same.IndexOf(t) : t.name;
    }

    /// <summary>
    /// Builds the full label path from the root, the same form that Show prints and Find accepts.
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? Label(t) : PathOf(t.parent) + "/" + Label(t);

    /// <summary>The object at path (see the class comment), or null.</summary>
    public static GameObject Find(string path)
    {
        // Leading and trailing slashes are ignored, so "/Lobby/Canvas/" is read as "Lobby/Canvas".
        path = path.Trim().Trim('/');
        IEnumerable<Transform> level = Roots();
        Transform found = null;
        foreach (string part in path.Split('/'))
        {
            // Each part may match a label such as "Item#1" or a bare name. When several objects
            // match, an active one is preferred, and because OrderBy is stable, the earlier one
            // wins among equals.
            found = level.Where(t => Label(t) == part || t.name == part).OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
            if (found == null)
                break;
            // The next part is looked up only among found's direct children.
            level = found.Cast<Transform>();
        }
        // This fallback runs when any step failed, since found is then null. It searches every
        // object for a full path equal to path or ending in "/" plus path, so "Canvas/ButtonOK"
        // finds Lobby/Canvas/ButtonOK, but "OK" does not match "ButtonOK".
        found ??= UnityEngine.Object.FindObjectsOfType<Transform>(true)
            .Where(t => PathOf(t) == path || PathOf(t).EndsWith("/" + path))
            .OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
        return found?.gameObject;
    }

    /// <summary>tap &lt;path&gt; [option] (the longest leading part that names an object is the path): null, or the line to print.</summary>
    public static string Tap(string arg)
    {
        string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The longest word prefix is tried first: for "List Item 2" it tries "List Item 2", then
        // "List Item", then "List". Names with spaces therefore work, and the leftover words
        // become the option.
        for (int n = words.Length; n > 0; n--)
            if (Find(string.Join(' ', words.Take(n))) is GameObject go)
                return go.activeInHierarchy ? Tap(go, n < words.Length ? string.Join(' ', words.Skip(n)) : null) : "error: " + go.name + " is not active";
        return "error: no object at " + arg;
    }

    /// <summary>Dropdown + option (index or text) → value; InputField + option → typed text and end of edit;
    /// a Collider2D → OnMouseDown/OnMouseUp/OnMouseUpAsButton; then pointer down/up/click to the first handler
    /// up the hierarchy (Button.onClick, Toggle, EventTrigger, IPointerClickHandler).</summary>
    public static string Tap(GameObject go, string option = null)
    {
        // The pointer position is set before any handler runs, so code that reads the mouse
        // position sees the tapped object.
        Input.mousePosition = go.transform.position;
        if (option != null)
        {
            var selectable = go.GetComponent<Selectable>();
            // An option is refused on a non-interactable Selectable before any kind-specific
            // handling.
            if (selectable != null && !selectable.IsInteractable())
                return go.name + ": not interactable";
            if (selectable is Dropdown d)
            {
                // A number is taken as an index and anything else as option text. Text that is not
                // found gives -1, which fails the range check; "1" with options A and B selects B.
                int i = int.TryParse(option, out int v) ? v : d.options.FindIndex(o => o.text == option);
                if (i < 0 || i >= d.options.Count)
                    return "error: " + go.name + " has no option " + option;
                d.value = i;
                return null;
            }
            if (selectable is InputField f)
            {
                // This is how "tap GameResult/ButtonClear 2 1500" reaches the Game scene's
                // onEndEdit listener.
                f.Type(option);
                return null;
            }
            // The option is a vertical normalized position, 0 at the bottom and 1 at the top; an
            // option that is not a number falls through to the error.
            if (go.GetComponent<ScrollRect>() is ScrollRect scroll && float.TryParse(option, NumberStyles.Float, CultureInfo.InvariantCulture, out float to))
            {
                // A drag of 1 s: begin-drag handlers, the content moved to the position, the velocity of the move.
                ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.beginDragHandler);
                // The content's y before the move, so the velocity below equals the distance
                // moved; a ScrollRect without content counts as 0.
                float from = scroll.content != null ? scroll.content.anchoredPosition.y : 0;
                scroll.verticalNormalizedPosition = to;
                scroll.velocity = new Vector2(0, ((scroll.content != null ? scroll.content.anchoredPosition.y : 0) - from));
                return null;
            }
            return "error: " + go.name + " takes no option";
        }
        bool handled = false;
        // Only an enabled 2D collider gets the mouse messages; DontRequireReceiver lets objects
        // without those methods take them silently.
        if (go.GetComponent<Collider2D>() is Collider2D col && col.enabled)
        {
            foreach (string message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
                go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
            handled = true;
        }
        // Finds the nearest object from go upward, go included, that handles clicks. That object
        // receives the click, while down and up go up the hierarchy from go.
        GameObject target = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        if (target != null)
        {
            // This is checked only when a click handler exists, so collider-only taps work without
            // an EventSystem.
            if (EventSystem.current == null)
                return "error: input is off (the EventSystem is disabled)";
            if (target.GetComponent<Selectable>() is Selectable s && !s.IsInteractable())
                return target.name + ": not interactable";
            var data = new PointerEventData(EventSystem.current) { position = go.transform.position, clickCount = 1, pointerPress = target, pointerEnter = go };
            // Down, then up, then click: the order of a real tap, so handlers that track press
            // state see a complete press.
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            handled = true;
        }
        // The tap counts as handled if either the collider messages or the pointer click were
        // sent.
        return handled ? null : "error: nothing to tap on " + go.name;
    }
}
