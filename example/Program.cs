/*
 * Drives the scene from a console. Load builds it with Scene.Build, calls Awake on the scripts and
 * runs one frame with no input. After that, each input line becomes one frame. Parse does all the
 * parsing and value conversion up front, so bad input prints the usage text and runs no frame.
 * Otherwise the returned action runs inside Frame, ahead of every script's Update and
 * PlayerLoop.EndOfFrame. Scripts are found, called and read by reflection, and the loop stops at
 * end of input or once Application.quitting fires.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part for the scene. It wakes the scripts, runs a frame for each
/// action read from standard input and prints the screen on "show".
/// </summary>
public static class Host
{
    const string Usage = "Usage: show | key Escape | touch PHASE X Y [PHASE X Y] | Script[row].Method [argument] | Script.field = value | SubPopup.button1";
    /// <summary>
    /// Instance members of any visibility, so the scripts' private serialized fields and private
    /// Awake and Update methods are reached; static members are not.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// Groups: 1 the script type name, 2 an optional row index, 3 the member, 4 a value after "="
    /// with optional spaces around it, 5 one argument after a single space. For "SubPopup.button1"
    /// only groups 1 and 3 succeed; for "AddVectorWindow[0].Confirm" group 2 is "0".
    /// </summary>
    static readonly Regex action = new Regex(@"^(\w+)(?:\[(\d+)\])?\.(\w+)(?: ?= ?(.*)| (\S+))?$");

    static void Main(string[] args)
    {
        bool quit = false;
        // The flag is read only between lines, so a line that makes the program quit still
        // finishes its frame.
        Application.quitting += () => quit = true;
        Load(args.Length > 0 ? args[0] : null);

        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Loads the scene, calls Awake and runs the first frame; url is the store page, or null.
    /// </summary>
    public static void Load(string url)
    {
        Scene.Build(url);
        Each("Awake");
        Frame(null);
    }

    public static void Run(string line)
    {
        line = line.Trim();
        if (line == "show")
        {
            Console.Write(Show());
            return;
        }

        Action input;
        try
        {
            // Any parse failure lands here, such as an unknown key name, a number that does not
            // parse or an unknown row. A line the pattern does not match has an empty type name,
            // so no script is found and ElementAt throws.
            input = Parse(line);
        }
        catch (Exception)
        {
            Console.WriteLine(Usage);
            return;
        }
        Frame(input);
    }

    static void Frame(Action input)
    {
        // The action runs before the Update pass, so the scripts' Update in this same frame
        // already runs after the change.
        if (input != null) Logged(input);
        Each("Update");
        PlayerLoop.EndOfFrame();
    }

    static void Each(string method)
    {
        // Scripts() is taken once per pass, so a script made or activated during the pass is first
        // called on the next one. Awake passes run only from Load, so scripts that appear later
        // never get Awake from here.
        foreach (var script in Scripts())
        {
            // GetMethod gives null when the script has no such method, and ?. then skips it. Each
            // script gets its own Logged call, so one that throws does not stop the rest.
            Logged(() => script.GetType().GetMethod(method, All)?.Invoke(script, null));
        }
    }

    /// <summary>
    /// An exception from a script is logged, and the program goes on.
    /// </summary>
    static void Logged(Action action)
    {
        try
        {
            action();
        }
        catch (TargetInvocationException e)
        {
            // MethodInfo.Invoke wraps a script's exception in TargetInvocationException; logging
            // the inner one shows the script's own error.
            Debug.LogException(e.InnerException);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    static Action Parse(string line)
    {
        var words = line.Split(' ');
        if (words[0] == "key")
        {
            var key = Enum.Parse<KeyCode>(words[1]);
            return () => Input.keysDown.Add(key);
        }
        if (words[0] == "touch")
        {
            // Each touch takes three words and the count is words.Length / 3, so n touches need 3n
            // + 1 words. "touch Began 10 20" gives one touch. With 6 words the count is 2 and the
            // second touch reads words[6], which throws.
            var touches = Enumerable.Range(0, words.Length / 3).Select(i => new Touch
            {
                phase = Enum.Parse<TouchPhase>(words[3 * i + 1]),
                position = new Vector2(float.Parse(words[3 * i + 2]), float.Parse(words[3 * i + 3]))
            }).ToArray();
            return () => Input.touches = touches;
        }

        var match = action.Match(line);
        // The row counts among scripts of that type in Scripts() order, 0 when no index is given;
        // a script on an inactive object, such as a closed window, cannot be named.
        var target = Scripts().Where(s => s.GetType().Name == match.Groups[1].Value).ElementAt(match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0);
        var member = match.Groups[3].Value;
        var value = match.Groups[4].Value;
        if (match.Groups[4].Success)
        {
            switch (Get<object>(target, member))
            {
                case InputField field:
                    return () => field.text = value;
                case Dropdown dropdown:
                    var option = int.Parse(value);
                    return () => dropdown.value = option;
                case Slider slider:
                    var position = float.Parse(value);
                    return () => slider.value = position;
            }
        }
        else if (target.GetType().GetMethod(member) is MethodInfo method)
        {
            var arguments = method.GetParameters().Select(p => Convert.ChangeType(match.Groups[5].Value, p.ParameterType)).ToArray();
            return () => method.Invoke(target, arguments);
        }
        else if (Get<object>(target, member) is Button button)
        {
            return button.onClick.Invoke;
        }
        throw new ArgumentException(line);
    }

    /// <summary>
    /// The scripts of the scene's active objects, in the order they were made.
    /// </summary>
    static MonoBehaviour[] Scripts() => UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.GetType().Namespace == null).ToArray();

    /// <summary>
    /// Private fields of a base class are not found. A missing field gives a null FieldInfo and a
    /// NullReferenceException, and a value of another type an InvalidCastException.
    /// </summary>
    public static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, All).GetValue(target);

    /// <summary>
    /// What the screen shows: the camera, the mode icons, the vectors, the update popup and each open
    /// window or row with the texts, fields and colours shown in it.
    /// </summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        var manager = ProgramManager.Instance;
        var camera = Camera.main;
        screen.AppendLine($"Camera: rotation {Get<GameObject>(manager, "camHandler").transform.rotation.eulerAngles}, "
            + (camera.orthographic ? $"orthographic, size {camera.orthographicSize}" : $"perspective, field of view {camera.fieldOfView}"));
        screen.AppendLine($"Icons: touch mode {Get<Image>(manager, "touchModeBtnIconImg").sprite}, projection {Get<Image>(manager, "projectionModeBtnIconImg").sprite}");
        foreach (var v in manager.VectorList)
        {
            screen.AppendLine($"Vector {v.VectorName} {v.VectorValue} {v.VectorColor}: direction {v.transform.forward}, "
                + $"body length {Get<GameObject>(v, "vectBody").transform.localScale.z}, head {Get<GameObject>(v, "vectHead").transform.position}");
        }
        if (Get<GameObject>(manager, "updatePopup").activeInHierarchy) screen.AppendLine("UpdatePopup: a new version is out");

        // GroupBy keeps first-appearance order and the order within each group, so the [row]
        // printed here is the index Parse takes for the same type and line.
        foreach (var scripts in Scripts().Where(s => !(s is ProgramManager || s is VisualVector || s is VectorBody)).GroupBy(s => s.GetType().Name))
        {
            int row = 0;
            foreach (var script in scripts)
            {
                screen.Append(scripts.Count() > 1 ? $"{scripts.Key}[{row++}]:" : $"{scripts.Key}:");
                foreach (var field in script.GetType().GetFields(All))
                {
                    // Only fields holding a component on an active object, of a kind Describe
                    // knows, are printed; the fields of a hidden editor group drop out.
                    var shown = field.GetValue(script) is Component ui && ui.gameObject.activeInHierarchy ? Describe(ui) : null;
                    if (shown != null) screen.Append($" {field.Name} {shown};");
                }
                screen.AppendLine();
            }
        }
        return screen.ToString();
    }

    /// <summary>
    /// Newlines in a Text are escaped so each script stays on one printed line, and InputField text
    /// is quoted so an empty field shows as "".
    /// </summary>
    static string Describe(Component ui) => ui switch
    {
        Text text => text.text.Replace("\n", "\\n"),
        InputField field => $"\"{field.text}\"",
        Image image => image.color.ToString(),
        Dropdown dropdown => dropdown.value.ToString(),
        Slider slider => slider.value.ToString(),
        _ => null
    };
}
