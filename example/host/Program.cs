// The host: does what the Unity engine does for Assets here. It builds the scene's objects
// (Scene.cs), starts them (MainLoader last), runs the frames and plays a user's input from standard
// input, one command a line (see the README). `show` prints what a user would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal static class Program
{
    /// <summary>
    /// Simulated seconds per frame: every input command advances one frame of this length, and wait
    /// runs as many frames as fit in its seconds.
    /// </summary>
    private const float FrameTime = 0.1f;

    private static int Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        // The Assets folder comes from the first argument if one is given, else from FindAssets;
        // GetFullPath resolves a relative result against the current directory.
        Application.dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : FindAssets());
        // A fixed 1280×720 screen. Scene.Build sizes the Surgery canvas from these values, so they
        // must be set before it runs.
        Screen.width = 1280;
        Screen.height = 720;

        Scene.Build();
        // The project's script execution order: these wake before the rest of the scene.
        Engine.Start(typeof(EventSystem), typeof(InstrumentsViewController), typeof(ContinueButtonViewController),
            typeof(LoadBarCanvasManager), typeof(QuitWindowController));
        Frame();

        string line;
        // Reads until end of input or until the engine reports that it is quitting, whichever
        // comes first.
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A command that throws, such as a key with an unknown name, is logged, and the next
            // line is read.
            try { Execute(line); }
            catch (Exception e) { Debug.LogException(e); }
        }
        if (!Engine.Quitting) Application.Quit();
        Console.WriteLine("== quit");
        return 0;
    }

    private static string FindAssets()
    {
        // Climbs from the program's base directory through its parents and takes the first Assets
        // folder found. If none is found, the relative Assets is left for Main to resolve.
        for (var dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
            if (Directory.Exists(Path.Combine(dir, "Assets"))) return Path.Combine(dir, "Assets");
        return "Assets";
    }

    private static void Frame() => Engine.Frame(FrameTime);

    private static void Execute(string line)
    {
        // Splits only at the first space. "type Login some name" gives the verb type and "Login
        // some name"; the field name is split off the same way, so typed text may hold spaces.
        var parts = line.Split(' ', 2);
        var rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "click": Click(rest); break;
            case "type":
                var field = rest.Split(' ', 2);
                Type(field[0], field.Length > 1 ? field[1] : string.Empty);
                break;
            // Enum.Parse is case-sensitive and throws on a name KeyCode lacks.
            case "key": Key(Enum.Parse<KeyCode>(rest)); break;
            case "tap":
                // A tap uses the first two numbers; more are ignored, and fewer throw.
                var p = Numbers(rest);
                Pointer(new[] { new Vector2(p[0], p[1]) });
                break;
            case "drag":
                var n = Numbers(rest);
                // Numbers pair into points in order, and an odd last one is dropped: "drag 10 20
                // 30 40 50" gives (10,20) and (30,40). No numbers gives an empty array, on which
                // Pointer throws.
                Pointer(Enumerable.Range(0, n.Length / 2).Select(i => new Vector2(n[2 * i], n[2 * i + 1])).ToArray());
                break;
            case "hover": Hover(rest, true); break;
            case "leave": Hover(rest, false); break;
            case "wait":
                // With 0.1 s frames, wait 1 runs frames at t = 0, 0.1 … 0.9, ten in all; the 1e-4
                // margin stops float drift in t from adding an eleventh. Zero or a negative time
                // runs none.
                for (var t = 0f; t < float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) - 1e-4f; t += FrameTime) Frame();
                // These commands return here, skipping the frame that the input commands get
                // below.
                return;
            case "show": Show(); return;
            case "quit": Application.Quit(); return;
            default: Console.WriteLine("unknown command: " + parts[0]); return;
        }
        // Every input command is followed by one frame, even one that found nothing, so the
        // scripts react before the next command.
        Frame();
    }

    /// <summary>
    /// Invariant culture makes 0.5 parse the same on any locale; runs of spaces count as one
    /// separator.
    /// </summary>
    private static float[] Numbers(string text) =>
        text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    /// <summary>The objects a user can see: active ones, less the sign-in canvas while the Surgery canvas covers it.</summary>
    private static IEnumerable<GameObject> Visible()
    {
        // True while the Surgery canvas is active; Walk then hides the whole sign-in canvas.
        var covered = CanvasSwitcher.Instance != null && CanvasSwitcher.Instance.Surgery.activeInHierarchy;
        // The root list is copied when Visible is called, but the walk itself runs lazily as the
        // caller enumerates it.
        return Engine.Roots.ToList().Where(r => r.activeInHierarchy).SelectMany(r => Walk(r, covered));
    }

    private static IEnumerable<GameObject> Walk(GameObject go, bool covered)
    {
        if (!go.activeInHierarchy || (covered && go.name == "AutorizationCanvas")) yield break;
        yield return go;
        // The walk is depth-first, a parent before its children and children in transform order.
        // Click, Type and Hover take the first match in this order, and Show relies on a tile
        // coming before its parts.
        foreach (Transform child in go.transform)
            foreach (var g in Walk(child.gameObject, covered)) yield return g;
    }

    /// <summary>What an object shows: its text, or else the size of its picture.</summary>
    private static string Label(GameObject go) =>
        go.GetComponentsInChildren<Text>().FirstOrDefault(t => t.gameObject.activeInHierarchy)?.text ??
        (go.GetComponent<Image>()?.sprite is Sprite sprite && sprite.texture.width > 1 ? sprite.ToString() : string.Empty);

    private static void EndEditing()
    {
        // Selection is cleared before onEndEdit is invoked, so its listeners already see nothing
        // selected. If the selected object has no InputField, nothing is invoked.
        var selected = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null);
        var input = selected != null ? selected.GetComponent<InputField>() : null;
        if (input != null) input.onEndEdit.Invoke(input.text);
    }

    private static void Click(string target)
    {
        var selectables = Visible().SelectMany(g => g.GetComponents<Selectable>()).ToList();
        // Matching runs in two passes. The first matches by object name, where an InstrumentItem
        // also answers to its parent's name, so a tray tile is clicked by the tile's name. Only if
        // that finds nothing does the second pass match by shown label.
        var found = selectables.FirstOrDefault(s => s.name == target || (s.transform.parent != null && s.transform.parent.name == target && s.name == "InstrumentItem"))
                    ?? selectables.FirstOrDefault(s => Label(s.gameObject) == target);
        if (found == null)
        {
            // With no scene match, a button drawn through GUI in the last frame with exactly this
            // text is clicked at its centre; for example, rect (100, 50, 80, 20) gives (140, 60).
            var gui = GUI.LastFrame.FirstOrDefault(d => d.IsButton && d.Text == target);
            if (gui != null) { GUI.Click(gui.Rect.position + new Vector2(gui.Rect.width / 2, gui.Rect.height / 2)); return; }
            Console.WriteLine($"click {target}: nothing to click");
            return;
        }
        // A locked control only prints a note; Execute still runs a frame afterwards.
        if (!found.interactable) { Console.WriteLine($"click {target}: not usable"); return; }
        // Clicking an input field only focuses it: the previous field's edit ends first, and no
        // click fires.
        if (found is InputField) { EndEditing(); EventSystem.current.SetSelectedGameObject(found.gameObject); return; }
        // Ending the edit before the click lets a field's onEndEdit run ahead of the button's
        // onClick, so typed text is committed before a button acts on it. Toggles are flipped
        // through isOn; other selectable kinds get only the ended edit.
        EndEditing();
        if (found is Button button) button.onClick.Invoke();
        else if (found is Toggle toggle) toggle.isOn = !toggle.isOn;
    }

    private static void Type(string name, string text)
    {
        var input = Visible().Select(g => g.GetComponent<InputField>()).FirstOrDefault(i => i != null && i.name == name);
        if (input == null || !input.interactable) { Console.WriteLine($"type {name}: no usable field"); return; }
        // Moving to another field ends the old field's edit; typing into the already focused field
        // keeps the edit open.
        if (EventSystem.current.currentSelectedGameObject != input.gameObject) EndEditing();
        EventSystem.current.SetSelectedGameObject(input.gameObject);
        // This replaces the whole text. onEndEdit waits for Return, KeypadEnter or a click
        // elsewhere.
        input.text = text;
    }

    private static void Key(KeyCode key)
    {
        Input.Press(key);
        // Return and KeypadEnter end the edit after the press, passing the field's current text to
        // onEndEdit.
        if (key == KeyCode.Return || key == KeyCode.KeypadEnter) EndEditing();
    }

    /// <summary>A tap (one point) or a drag through the points, delivered to the drawing area under the pointer.</summary>
    private static void Pointer(Vector2[] points)
    {
        // Only the start point picks the recorder: the first visible, active and enabled
        // LineRecorder whose screen rectangle holds that point. Later points go to the same
        // recorder even when they fall outside its rectangle.
        var recorder = Visible().Select(g => g.GetComponent<LineRecorder>()).FirstOrDefault(r => r != null && r.isActiveAndEnabled && ScreenRect(r.transform).Contains(points[0]));
        if (recorder == null) { Console.WriteLine("nothing under the pointer takes it"); return; }
        var data = new PointerEventData(EventSystem.current) { position = points[0] };
        recorder.OnPointerDown(data);
        for (var i = 1; i < points.Length; i++)
        {
            var from = points[i - 1];
            // One drag event is sent per 5 pixels of a segment, with at least one. (0,0) to
            // (30,40) is 50 long and gives 10 events 5 pixels apart; a 3-pixel segment gives one
            // event, at its end.
            var steps = Math.Max(1, (int)(Math.Sqrt(Math.Pow(points[i].x - from.x, 2) + Math.Pow(points[i].y - from.y, 2)) / 5));
            for (var s = 1; s <= steps; s++)
            {
                // At s = steps this lands exactly on points[i], so every given point is delivered.
                // A tap gets only down and up, at the same point.
                data.position = new Vector2(from.x + (points[i].x - from.x) * s / steps, from.y + (points[i].y - from.y) * s / steps);
                recorder.OnDrag(data);
            }
        }
        data.position = points[points.Length - 1];
        recorder.OnPointerUp(data);
    }

    private static Rect ScreenRect(RectTransform t)
    {
        // The rectangle's lower-left corner (rect.x, rect.y, relative to the pivot) is mapped
        // through world space to the screen by the main camera. The size is the local size
        // unchanged, so no scaling is applied to it.
        var corner = Camera.main.WorldToScreenPoint(t.TransformPoint(t.rect.x, t.rect.y, 0));
        return new Rect(corner, t.rect.size);
    }

    private static void Hover(string name, bool enter)
    {
        var go = Visible().FirstOrDefault(g => g.name == name);
        if (go == null) { Console.WriteLine($"hover {name}: not shown"); return; }
        var data = new PointerEventData(EventSystem.current);
        // Only the named object's own handlers run, not its parents'. Enter calls just the enter
        // handlers, and leave just the exit ones.
        foreach (var h in go.GetComponents<IPointerEnterHandler>()) if (enter) h.OnPointerEnter(data);
        foreach (var h in go.GetComponents<IPointerExitHandler>()) if (!enter) h.OnPointerExit(data);
    }

    private static string ColorName(Color c)
    {
        // Colours match exactly, with no tolerance. Pure opaque green also counts as help; any
        // other colour gives null.
        if (c.Equals(Colors.SelectedColor) || c.Equals(Colors.SelectedColorOutline)) return "selected";
        if (c.Equals(Colors.HelpColor) || c.Equals(Colors.HelpColorOutline) || c.Equals(new Color(0, 1, 0, 1))) return "help";
        if (c.Equals(Colors.ErrorColor)) return "error";
        return null;
    }

    private static void Show()
    {
        Console.WriteLine("== screen");
        // Holds tiles already printed and the texts inside buttons and toggles, so none of them is
        // printed twice.
        var consumed = new HashSet<GameObject>();
        foreach (var go in Visible())
        {
            // Because Visible lists a tile before its children, a consumed tile hides all its
            // descendants here.
            if (Ancestors(go).Any(consumed.Contains)) continue;
            // An object with a direct InstrumentItem child is an instrument tile and gets a single
            // line from ShowTile.
            var item = go.transform.Find("InstrumentItem");
            if (item != null)
            {
                consumed.Add(go);
                ShowTile(go, item);
                continue;
            }
            foreach (var selectable in go.GetComponents<Selectable>())
            {
                var usable = selectable.interactable ? "usable" : "locked";
                // The state comes from the Image colour first, else from the Image showing
                // Scene.selected. An object with no Image is tested as white.
                var state = ColorName(go.GetComponent<Image>()?.color ?? Color.white) ?? (go.GetComponent<Image>()?.sprite == Scene.selected ? "selected" : null);
                if (selectable is Button) Console.WriteLine($"button {go.name} \"{Label(go)}\" {usable}{(state != null ? " " + state : "")}");
                else if (selectable is Toggle toggle) Console.WriteLine($"toggle {go.name} \"{Label(go)}\" {usable}{(toggle.isOn ? " on" : "")}{(state != null ? " " + state : "")}");
                else if (selectable is InputField input) Console.WriteLine($"input {go.name} \"{input.text}\" {usable}{(input.isFocused ? " focused" : "")}");
                // A button's or toggle's texts appear only in its quoted label, not again as text
                // lines.
                if (selectable is Button || selectable is Toggle) foreach (var t in go.GetComponentsInChildren<Text>()) consumed.Add(t.gameObject);
            }
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text) && !consumed.Contains(go)) Console.WriteLine($"text {go.name}: {text.text}");
            var raw = go.GetComponent<RawImage>();
            if (raw != null && raw.enabled && raw.texture != null) Console.WriteLine($"image {go.name}: {raw.texture}");
            var image = go.GetComponent<Image>();
            // Sprites on 1×1 textures, as every sprite Scene makes, are not printed as images;
            // Label applies the same test.
            if (image != null && image.sprite != null && image.sprite.texture.width > 1) Console.WriteLine($"image {go.name}: {image.sprite}");
            // Frame objects always print, with their colour state or else "shown".
            if (image != null && go.name.StartsWith("Frame")) Console.WriteLine($"frame {go.name}: {ColorName(image.color) ?? "shown"}");
            if (go.name == "ErrorBackground" || go.name == "InventoryBack") Console.WriteLine($"flash {go.name}");
            // Only line renderers that hold points print, with a state added when their _TintColor
            // names one.
            foreach (var renderer in go.GetComponents<LineRenderer>().Where(r => r.positionCount > 0))
                Console.WriteLine($"line {go.name}: {renderer.positionCount} points" +
                                  (renderer.material.Colors.TryGetValue("_TintColor", out var c) && ColorName(c) != null ? " " + ColorName(c) : ""));
        }
        // Non-button GUI text is cut to its first six non-empty lines, joined by " | ".
        foreach (var drawn in GUI.LastFrame)
            Console.WriteLine(drawn.IsButton ? $"gui button \"{drawn.Text}\"" : $"gui text: {string.Join(" | ", drawn.Text.Split('\n').Where(l => l.Length > 0).Take(6))}");
        foreach (var url in Application.OpenedUrls) Console.WriteLine("url " + url);
        Console.WriteLine("==");
    }

    private static IEnumerable<GameObject> Ancestors(GameObject go)
    {
        for (var t = go.transform.parent; t != null; t = t.parent) yield return t.gameObject;
    }

    private static void ShowTile(GameObject tile, Transform item)
    {
        var states = new List<string>();
        // Only a tile whose parent carries InstrumentsViewController counts as a tray tile.
        // Inventory tiles leave tray null and print with their own name.
        var tray = tile.transform.parent.GetComponent<InstrumentsViewController>();
        var itemState = ColorName(item.GetComponent<Image>().color);
        if (itemState != null) states.Add(itemState);
        var back = tile.transform.Find("InstrumentBack");
        // InstrumentBack adds its state only while it is active, and only if the item has not
        // already given the same state.
        if (back.gameObject.activeSelf && ColorName(back.GetComponent<Image>().color) is string b && !states.Contains(b)) states.Add(b);
        var stat = item.Find("StatIcon");
        // An active stat icon reads forgotten when it shows the tray's AddedSprite, and excess
        // otherwise.
        if (tray != null && stat != null && stat.gameObject.activeSelf)
            states.Add(stat.GetComponent<Image>().sprite == tray.AddedSprite ? "forgotten" : "excess");
        // GetComponentInChildren includes the tile itself. It therefore finds the button on the
        // tile for inventory instruments and on InstrumentItem for tray tiles.
        if (!tile.GetComponentInChildren<Button>().interactable) states.Add("locked");
        // Prints as "tray <label> (help, forgotten)" or "inventory <name> <label>", with the
        // brackets only when a state exists.
        Console.WriteLine($"{(tray != null ? "tray" : "inventory " + tile.name)} {Label(tile)}{(states.Count > 0 ? " (" + string.Join(", ", states) + ")" : "")}");
    }
}
