/*
 * Runs the game without a window, driven by text commands. Main resets the player loop, builds it
 * with Assets.Create, registers the scenes, loads the menu and runs two frames before it reads any
 * input. Each non-blank line is echoed and handed to Execute. click and set find their target
 * through Find, which searches the components of active scene objects, and both turn text into
 * typed values with Convert. An exception from a command is printed and the next line is read.
 * Reading stops at the end of input or once the player loop reports a quit.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the Unity player's part: loads the menu scene, then runs one command a line from standard
/// input (click, set, input, frames, show, load, quit; # starts a comment).
/// </summary>
public static class Program
{
    /// <summary>
    /// Find matches type names against these types: the game's assembly, found through
    /// AppController, and the engine's, found through GameObject.
    /// </summary>
    static readonly Type[] types = typeof(AppController).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()).ToArray();

    public static void Main()
    {
        PlayerLoop.Reset();
        PlayerLoop.Build(Assets.Create);
        Scenes.Register();
        SceneManager.LoadScene(0);
        // The stored account signs in and the account menu control begins in the first two frames.
        PlayerLoop.RunFrame();
        PlayerLoop.RunFrame();

        string line;
        // The quit flag is checked before each read, so no further line is consumed after a
        // command requests a quit.
        while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are neither echoed nor run.
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            // Exceptions thrown inside a method called through reflection arrive wrapped, so the
            // inner one is logged. Any other exception is printed as its type name and message.
            try { Execute(line); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Console.WriteLine($"{e.GetType().Name}: {e.Message}"); }
        }
    }

    static void Execute(string line)
    {
        // Splits at the first space only: "set Foo.bar some text" gives the command "set" and the
        // rest "Foo.bar some text", with its spaces kept.
        var parts = line.Split(' ', 2);
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "click": Click(rest); break;
            case "set": Set(rest); break;
            case "input": Input(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
            case "frames":
                // A missing or non-numeric count makes int.Parse throw, which Main reports. The
                // loop stops early if a frame requests a quit.
                for (int i = int.Parse(rest); i > 0 && !PlayerLoop.QuitRequested; i--)
                    PlayerLoop.RunFrame();
                break;
            case "show": Show(); break;
            case "load": SceneManager.LoadScene(rest); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("Unknown command: " + parts[0]); break;
        }
    }

    /// <summary>Calls a public method on the active component of the type, or a static one, as a button would.</summary>
    static void Click(string rest)
    {
        // The first word is Type.Method, split at its last dot so the type may itself contain
        // dots: "MainMenu.MainMenu.ShowMapTypes 1" gives the type MainMenu.MainMenu, the method
        // ShowMapTypes and the arguments ["1"].
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int dot = words[0].LastIndexOf('.');
        var args = words.Skip(1).ToArray();
        var target = Find(words[0][..dot], words[0][(dot + 1)..], out var type);
        // The first public method with that name whose count of non-out parameters equals the
        // number of words given; out parameters need no word.
        var method = type?.GetMethods().FirstOrDefault(m => m.Name == words[0][(dot + 1)..] && m.GetParameters().Count(p => !p.IsOut) == args.Length)
            ?? throw new ArgumentException($"Nothing active has {words[0]} with {args.Length} arguments");
        int next = 0;
        // next walks the words in order, skipping out parameters, which start as null in values.
        var values = method.GetParameters().Select(p => p.IsOut ? null : Convert(args[next++], p.ParameterType)).ToArray();
        // A static method is called with no instance, so it works even when Find found no active
        // component.
        var result = method.Invoke(method.IsStatic ? null : target, values);
        // Invoke writes out results back into values, and they are read here by parameter
        // position.
        var outs = method.GetParameters().Where(p => p.IsOut).Select(p => Format(values[p.Position]));
        // A void method that has out parameters prints "null" before them, since its result is
        // null.
        if (method.ReturnType != typeof(void) || outs.Any())
            Console.WriteLine("= " + string.Join(", ", new[] { Format(result) }.Concat(outs)));
    }

    /// <summary>Sets a field or property along a path from the active component of the type, or a static one.</summary>
    static void Set(string rest)
    {
        var parts = rest.Split(' ', 2);
        var path = parts[0].Split('.');
        // Tries the longest type name first. For "A.B.c.d 5" it tries type A.B.c with member d,
        // then A.B with c.d, then A with B.c.d, and the first prefix that resolves is used.
        for (int n = path.Length - 1; n > 0; n--)
        {
            var target = Find(string.Join(".", path.Take(n)), path[n], out var type);
            // Only a prefix that resolves to no type moves on to a shorter one; once a type is
            // found, the walk below either sets the value or throws.
            if (type == null)
                continue;
            for (int i = n; i < path.Length; i++)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
                var field = type.GetField(path[i], flags);
                var property = field == null ? type.GetProperty(path[i], flags) : null;
                if (i == path.Length - 1)
                {
                    var memberType = field?.FieldType ?? property.PropertyType;
                    // With no value text the member is set from an empty string, which for a
                    // string member means "".
                    object value = Convert(parts.Length > 1 ? parts[1] : "", memberType);
                    if (field != null) field.SetValue(target, value);
                    else property.SetValue(target, value);
                    return;
                }
                // Intermediate members are read and the walk continues on the runtime type of each
                // value, so a member declared as a base type still reaches the fields of the
                // derived type.
                target = field != null ? field.GetValue(target) : property.GetValue(target);
                type = target.GetType();
            }
        }
        throw new ArgumentException("No such member: " + parts[0]);
    }

    /// <summary>The last active component of the type, else the type itself when it has a static member of that name.</summary>
    static object Find(string typeName, string member, out Type type)
    {
        // A name matches a full name, a nested full name written with a dot instead of +, or a
        // short name, so a short name can match several types.
        var candidates = types.Where(t => t.FullName == typeName || t.FullName.Replace('+', '.') == typeName || t.Name == typeName).ToList();
        var live = PlayerLoop.SceneObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Component>()).ToList();
        // Components are searched in the order of the scene objects. The last one whose exact type
        // matches wins, and if none matches exactly, the last one that is an instance of a
        // matching type.
        var match = live.LastOrDefault(c => candidates.Contains(c.GetType())) ?? live.LastOrDefault(c => candidates.Any(t => t.IsInstanceOfType(c)));
        // With no active component, the type falls back to the first matching type that declares a
        // static member with the given name, public or not; otherwise it is null.
        type = match?.GetType() ?? candidates.FirstOrDefault(t => t.GetMember(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Length > 0);
        return match;
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string))
            return text;
        if (type.IsEnum)
            return Enum.Parse(type, text, true);
        if (type == typeof(GameObject))
            return GameObject.Find(text) ?? Host.prefabs[text];
        if (typeof(Component).IsAssignableFrom(type))
            return GameObject.Find(text).GetComponent(type);
        // Anything else is parsed with the invariant culture, so decimals are always written with
        // a dot, as in 0.5.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static string Format(object value) => value switch
    {
        null => "null",
        string s => s,
        IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]",
        LevelReward reward => reward.text,
        _ => value.ToString()
    };

    static void Input(string[] words)
    {
        // Accepts "mouse x y", "joystick name…" (no names gives an empty list) and "axisName
        // value" for any other first word.
        if (words[0] == "mouse")
            UnityEngine.Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
        else if (words[0] == "joystick")
            UnityEngine.Input.joystickNames = words.Skip(1).ToArray();
        else
            UnityEngine.Input.Set(words[0], float.Parse(words[1], CultureInfo.InvariantCulture));
    }

    /// <summary>Prints what the screen shows: the active UI elements under each root, with their texts and images.</summary>
    static void Show()
    {
        // The header reports the music as off when there is no SoundController, no AudioSource on
        // it, or the source is not playing.
        var music = Object.FindObjectOfType<SoundController>()?.GetComponent<AudioSource>();
        Console.WriteLine($"[scene {Scene.current}, time scale {Time.timeScale}, frame rate {Application.targetFrameRate}, quality {QualitySettings.level}, "
            + $"music {(music != null && music.isPlaying ? music.clip.name : "off")}, input {(InputUI.EventController.locked ? "locked" : "unlocked")}, cursor {(Cursor.visible ? "shown" : "hidden")}]");
        foreach (var root in PlayerLoop.SceneObjects.Where(go => go.transform.parent == null && go.activeInHierarchy))
            if (!(root.transform is RectTransform) && root.GetComponentInChildren<MeshRenderer>() is Renderer renderer)
            {
                Console.WriteLine($"{root.name} at {root.transform.position} facing {renderer.transform.eulerAngles.y:0} paint {renderer.sharedMaterials.FirstOrDefault()?.color}");
                if (root.GetComponent<CarAudio>() is CarAudio audio && audio.sound != null)
                {
                    var light = root.GetComponent<CarLight>();
                    // Brake lights take precedence over reverse lights when both materials have
                    // emission switched on.
                    string lights = light.brakeLights.IsKeywordEnabled("_EMISSION") ? "brake" : light.reverseLights.IsKeywordEnabled("_EMISSION") ? "reverse" : "off";
                    // clipId counts from 0, so it is printed plus one as the gear number.
                    Console.WriteLine($"  engine {audio.sound.type} gear {audio.sound.clipId + 1} pitch {audio.audioSource.pitch:0.00}, front wheels {root.GetComponentInChildren<WheelCollider>().steerAngle:0}°, lights {lights}");
                }
            }
            else
                Show(root.transform, 0);
    }

    static void Show(Transform transform, int depth)
    {
        var go = transform.gameObject;
        var parts = new System.Collections.Generic.List<string>();
        // "==" marks objects that carry a window or a page controller.
        if (go.GetComponent<global::Window>() != null || go.GetComponent<PageController>() != null)
            parts.Add("==");
        if (go.GetComponent<Text>() is Text text && !string.IsNullOrEmpty(text.text))
            parts.Add($"\"{text.text}\"");
        if (go.GetComponent<InputField>() is InputField input)
            parts.Add($"[{input.text}]");
        if (go.GetComponent<Image>() is Image image)
        {
            if (image.sprite != null) parts.Add($"<{image.sprite.name}>");
            // Fill is printed only below 1 and colour only when it is not white, so a plain full
            // image shows just its sprite.
            if (image.fillAmount < 1) parts.Add($"fill {image.fillAmount:0.00}");
            if (image.color != Color.white) parts.Add($"colour {image.color}");
        }
        if (go.GetComponent<Tile>() is Tile tile && !tile.Enabled)
            parts.Add("(locked)");
        if (go.GetComponent<CanvasGroup>() is CanvasGroup group)
            parts.Add($"alpha {group.alpha:0.00}");
        // Objects with nothing to show print no line, and their children stay at the same
        // indentation, so bare containers do not deepen the tree.
        if (parts.Count > 0)
            Console.WriteLine(new string(' ', depth * 2) + go.name + " " + string.Join(" ", parts));
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf)
                Show(child, parts.Count > 0 ? depth + 1 : depth);
    }
}
