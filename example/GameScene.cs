/*
 * Builds the whole game scene in code under one root, then drives it through a small text command
 * language and reports what is visible. Build starts a fresh engine scene, points persistent data
 * at the save folder and calls Make, which must set Root, since Build activates Root right after.
 * Obj, Add, Asset and Data create objects, and Set and Conv fill their fields by reflection from
 * name/value pairs. Do splits a line into words and dispatches on the first; Run wraps each player
 * action so that an exception becomes printed text and exactly one frame follows. Screen and Show
 * turn the canvas, camera and live targets into text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using OHM.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as a scene file would hold it, and the player's commands on it.
/// The start program and the tests both build it here, so they drive the same scene.
/// </summary>
public partial class GameScene
{
    /// <summary>
    /// One frame at 30 frames per second; Build, wait and every Run advance the engine in steps of
    /// this size.
    /// </summary>
    const float FrameTime = 1f / 30f;
    /// <summary>
    /// DeclaredOnly returns only a type's own members, so Set walks the base types itself to reach
    /// inherited private fields at the level that declares them.
    /// </summary>
    const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    /// <summary>
    /// Numbers are parsed and printed with invariant culture, so "1.5" means the same under any
    /// machine locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public GameObject Root { get; private set; }
    public AppController App { get; private set; }
    public CoreController Core { get; private set; }
    public Transform Canvas { get; private set; }
    /// <summary>Where the core game puts sections, pickups and balls.</summary>
    public Transform Instances { get; private set; }
    /// <summary>Assets (definitions, materials, art) by name.</summary>
    public Dictionary<string, object> Assets { get; } = new Dictionary<string, object>();

    /// <summary>
    /// Root of the prefab objects; TryArg searches it, inactive objects included, before live
    /// copies, so Make must set it before any argument names an object.
    /// </summary>
    Transform prefabs;

    /// <summary>
    /// Starts a new scene with its save in saveFolder: builds it under an inactive root, activates it
    /// and runs the first frame, which puts the game in warmup on the saved level.
    /// </summary>
    public static GameScene Build(string saveFolder)
    {
        EngineHost.NewScene();
        Directory.CreateDirectory(saveFolder);
        // This is set before the scene is built and activated, so saves read while the scene
        // starts come from this folder.
        Application.persistentDataPath = Path.GetFullPath(saveFolder);
        var scene = new GameScene();
        scene.Make();
        scene.Root.SetActive(true);
        EngineHost.Step(FrameTime);
        return scene;
    }

    // ----- Scene building helpers ----- //

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// The root stays inactive while Make builds, so the new component's Awake waits for
    /// activation, after Set has filled its fields.
    /// </summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    /// <summary>
    /// The asset is stored by name, so a later asset with the same name replaces the earlier one in
    /// Assets.
    /// </summary>
    T Asset<T>(string name, params object[] fields) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        Set(a, fields);
        Assets[name] = a;
        return a;
    }

    /// <summary>A [Serializable] value.</summary>
    static T Data<T>(params object[] fields) where T : new()
    {
        var d = new T();
        Set(d, fields);
        return d;
    }

    /// <summary>Sets fields (or properties) by name, from name/value pairs, as a scene file does.</summary>
    static void Set(object o, params object[] pairs)
    {
        // Even indices hold names and odd indices hold values; an odd count makes pairs[i + 1]
        // throw IndexOutOfRangeException.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            var name = (string)pairs[i];
            // The walk goes from the runtime type up through its bases, because DeclaredOnly hides
            // inherited members; reaching null means no level has a field or writable property of
            // that name.
            for (var t = o.GetType(); ; t = t.BaseType)
            {
                if (t == null)
                {
                    throw new ArgumentException(o.GetType().Name + " has no field " + name);
                }
                var f = t.GetField(name, AnyField);
                var p = t.GetProperty(name, AnyField);
                // At the same level a field wins over a property, and a read-only property does
                // not end the walk, so a base type's member of that name can still be set.
                if (f != null)
                {
                    f.SetValue(o, Conv(pairs[i + 1], f.FieldType));
                    break;
                }
                if (p != null && p.CanWrite)
                {
                    p.SetValue(o, Conv(pairs[i + 1], p.PropertyType));
                    break;
                }
            }
        }
    }

    /// <summary>Arrays become the field's list or array type; a GameObject or component gives its component of the field's type.</summary>
    static object Conv(object v, Type t)
    {
        // This applies only to arrays not already of the field's type; for example, object[] { a,
        // b } for a List<Section> becomes a Section[] passed to the List constructor, and each
        // element is converted, so GameObjects become their components.
        if (v is Array a && !t.IsInstanceOfType(v))
        {
            var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var arr = Array.CreateInstance(e, a.Length);
            for (int i = 0; i < a.Length; i++)
            {
                arr.SetValue(Conv(a.GetValue(i), e), i);
            }
            return t.IsArray ? arr : Activator.CreateInstance(t, arr);
        }
        if (v is Component c && t == typeof(GameObject))
        {
            return c.gameObject;
        }
        // A GameObject or other component given for a component-typed field yields that object's
        // first component of the field's type, or null when it has none.
        if ((v is GameObject || v is Component) && !t.IsInstanceOfType(v) && typeof(Component).IsAssignableFrom(t))
        {
            return (v is GameObject g ? g : ((Component)v).gameObject).GetComponents<Component>().FirstOrDefault(t.IsInstanceOfType);
        }
        // Primitives of another type are converted, so an int 3 for a float field becomes 3f;
        // anything else passes unchanged, and a mismatch then fails in SetValue.
        return v != null && t.IsPrimitive && v.GetType() != t ? Convert.ChangeType(v, t, Inv) : v;
    }

    // ----- The player's commands ----- //

    /// <summary>
    /// Runs one command line (wait, call, click, back, touch, lift, screen) and returns what it prints.
    /// </summary>
    public string Do(string line)
    {
        // Each word is a quoted run or a run of non-spaces with its quotes trimmed, so call "Main
        // Menu" Play gives the three words call, Main Menu and Play.
        var a = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
        if (a.Length == 0)
        {
            return "";
        }
        float f;
        // n is 1 unless click has a third word, so a plain click presses the first match.
        int n = 1;
        switch (a[0])
        {
            case "wait":
                if (a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, Inv, out f) && f >= 0)
                {
                    EngineHost.Run(f, FrameTime);
                    return "";
                }
                break;
            case "call":
                if (a.Length >= 3)
                {
                    return Call(a[1], a[2], a.Skip(3).ToArray());
                }
                break;
            case "click":
                if (a.Length == 2 || (a.Length == 3 && int.TryParse(a[2], out n) && n > 0))
                {
                    // Only active objects are searched, depth-first from Root, so click Play 2
                    // skips the first active Play or Play(Clone) button and presses the second.
                    var button = Walk(Root.transform, true).SelectMany(t => t.GetComponents<Button>()).Where(b => Named(b.gameObject, a[1])).Skip(n - 1).FirstOrDefault();
                    if (button == null)
                    {
                        return "no active button " + a[1] + (n > 1 ? " " + n : "") + "\n";
                    }
                    return Run(() => button.onClick.Invoke());
                }
                break;
            case "back":
                if (a.Length == 1)
                {
                    return Run(() => EngineHost.PressKey(KeyCode.Escape));
                }
                break;
            case "touch":
                // The position is x,y or x,y,z; button 0 stays down after this frame until lift.
                if (a.Length == 2 && TryArg(a[1], typeof(Vector3), out var at))
                {
                    Input.mousePosition = (Vector3)at;
                    return Run(() => Input.SetMouseButton(0, true));
                }
                break;
            case "lift":
                if (a.Length == 1)
                {
                    return Run(() => Input.SetMouseButton(0, false));
                }
                break;
            case "screen":
                if (a.Length == 1)
                {
                    return Screen();
                }
                break;
            default:
                return "unknown command: " + a[0] + " (commands: wait, call, click, back, touch, lift, screen)\n";
        }
        // A known command with the wrong word count or an argument that won't parse ends up here.
        return "bad arguments: " + line.Trim() + "\n";
    }

    /// <summary>Does a player action, then lets one frame pass as a tap does.</summary>
    static string Run(Func<string> action)
    {
        // Reflection wraps a thrown error in TargetInvocationException, so the inner exception is
        // unwrapped to print the real error; the frame passes whether or not the action failed.
        string shown;
        try
        {
            shown = action();
        }
        catch (Exception e)
        {
            var error = e is TargetInvocationException ? e.InnerException : e;
            shown = "failed: " + error.GetType().Name + ": " + error.Message + "\n";
        }
        EngineHost.Step(FrameTime);
        return shown;
    }

    /// <summary>
    /// This overload is for actions that print nothing.
    /// </summary>
    static string Run(Action action) => Run(() => { action(); return ""; });

    string Call(string objName, string member, string[] args)
    {
        // Components are tried in order; on each, a method named member is a candidate when its
        // required parameters number at most the given arguments and its total parameters at least
        // that many, and the first one whose arguments all parse is called.
        var go = Find(objName);
        if (go == null)
        {
            return "no object " + objName + "\n";
        }
        const BindingFlags pub = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        foreach (var c in go.GetComponents<Component>())
        {
            // The store's callbacks are the store's to call, not buttons.
            foreach (var m in c.GetType().GetMethods(pub).Where(m => m.Name == member && !(c is Com.VoodooSauce.Sdk.IPurchaseDelegate && typeof(Com.VoodooSauce.Sdk.IPurchaseDelegate).GetMethod(member) != null) && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length))
            {
                var ps = m.GetParameters();
                // Parameters left without an argument keep their defaults: Foo(int a, float b = 2)
                // called with the single argument 3 gets 3 and 2.
                var values = ps.Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray();
                if (Enumerable.Range(0, args.Length).All(i => TryArg(args[i], ps[i].ParameterType, out values[i])))
                {
                    // A void method prints nothing, and a returned value is printed with Show on
                    // its own line.
                    return Run(() => m.ReturnType == typeof(void) ? "" + (m.Invoke(c, values) ?? "") : Show(m.Invoke(c, values)) + "\n");
                }
            }
            // When no method fits on this component, a property is tried: with no arguments it is
            // read without a frame passing, and with one argument it is set through Run.
            var p = c.GetType().GetProperty(member, pub);
            object v = null;
            if (p != null && args.Length == 0 && p.GetGetMethod() != null)
            {
                return Show(p.GetValue(c)) + "\n";
            }
            if (p != null && args.Length == 1 && p.GetSetMethod() != null && TryArg(args[0], p.PropertyType, out v))
            {
                return Run(() => p.SetValue(c, v));
            }
        }
        return "no member " + member + " taking " + (args.Length == 0 ? "no arguments" : string.Join(" ", args)) + " on " + objName + "\n";
    }

    /// <summary>Numbers, true/false, words (strings, enum values; "quoted" when with spaces), x,y[,z] vectors, null, or the name of a scene object or asset.</summary>
    bool TryArg(string s, Type t, out object v)
    {
        // Pieces that aren't numbers become NaN, which marks them as failures in the numeric and
        // vector cases.
        v = null;
        var nums = s.Split(',').Select(x => float.TryParse(x, NumberStyles.Float, Inv, out var f) ? f : float.NaN).ToArray();
        // This is the only case that returns true with v left null, and it applies only to
        // reference types.
        if (s == "null" && !t.IsValueType)
        {
            return true;
        }
        if (t == typeof(string))
        {
            v = s;
        }
        else if (t == typeof(bool) && bool.TryParse(s, out var b))
        {
            v = b;
        }
        else if (t.IsEnum && Enum.IsDefined(t, s))
        {
            v = Enum.Parse(t, s);
        }
        else if (t.IsPrimitive && t != typeof(bool) && nums.Length == 1 && !float.IsNaN(nums[0]) && (t == typeof(float) || t == typeof(double) || nums[0] == Math.Floor(nums[0])))
        {
            // Integer types need a whole number, so 2 fits an int but 2.5 does not; float and
            // double take either.
            v = Convert.ChangeType(nums[0], t, Inv);
        }
        else if (t == typeof(Vector3) && (nums.Length == 3 || nums.Length == 2) && !nums.Any(float.IsNaN))
        {
            // A two-number value gets z 0, so touch 100,200 puts the mouse at (100, 200, 0).
            v = new Vector3(nums[0], nums[1], nums.Length == 3 ? nums[2] : 0);
        }
        else if (t == typeof(Vector2) && nums.Length == 2 && !nums.Any(float.IsNaN))
        {
            v = new Vector2(nums[0], nums[1]);
        }
        else if (typeof(UnityEngine.Object).IsAssignableFrom(t) || Assets.ContainsKey(s))
        {
            // An asset of the right type comes first; otherwise a prefab of exactly that name,
            // then a scene object from Find, and Conv turns that into the wanted component or
            // null.
            object o;
            if (Assets.TryGetValue(s, out o) && t.IsInstanceOfType(o))
            {
                v = o;
            }
            else
            {
                // An argument names a prefab before a live copy of it, as a button wired to the prefab does.
                var go = Walk(prefabs, false).Select(p => p.gameObject).FirstOrDefault(g => g.name == s) ?? Find(s);
                v = go != null ? Conv(go, t) : null;
            }
        }
        // False both when nothing parsed and when the named object lacks a component of the wanted
        // type.
        return v != null;
    }

    /// <summary>
    /// Destroyed engine objects test false and print null; string comes before IEnumerable so text
    /// isn't split into characters; floats keep at most two decimals, so 0.5f prints 0.5 and 3f
    /// prints 3.
    /// </summary>
    static string Show(object o)
    {
        switch (o)
        {
            case null:
                return "null";
            case UnityEngine.Object u:
                return u ? u.name : "null";
            case bool b:
                return b ? "true" : "false";
            case float f:
                return f.ToString("0.##", Inv);
            case Vector3 p:
                return Show(p.x) + "," + Show(p.y) + "," + Show(p.z);
            case string s:
                return s;
            case IEnumerable e:
                return string.Join(", ", e.Cast<object>().Select(Show));
        }
        return Convert.ToString(o, Inv);
    }

    /// <summary>
    /// Instantiated copies carry a (Clone) suffix, so a prefab's name also matches its copies.
    /// </summary>
    static bool Named(GameObject go, string name) => go.name == name || go.name == name + "(Clone)";

    /// <summary>
    /// Yields in pre-order, depth-first; with activeOnly, an inactive object cuts off its whole
    /// subtree.
    /// </summary>
    static IEnumerable<Transform> Walk(Transform t, bool activeOnly)
    {
        if (activeOnly && !t.gameObject.activeInHierarchy)
        {
            yield break;
        }
        yield return t;
        foreach (Transform child in t)
        {
            foreach (var d in Walk(child, activeOnly))
            {
                yield return d;
            }
        }
    }

    /// <summary>An active object of that name anywhere, else one in the scene's hierarchy, shown or not.</summary>
    public GameObject Find(string name)
    {
        // GameObject.Find sees only active objects; the last fallback walks Root without the
        // active filter, so hidden objects under Root are still found.
        return GameObject.Find(name) ?? GameObject.Find(name + "(Clone)") ?? Walk(Root.transform, false).Select(t => t.gameObject).FirstOrDefault(g => Named(g, name));
    }

    /// <summary>
    /// What the screen shows: every active element under the Canvas with its text, counter, gauge,
    /// image and animator flags, then the camera's flags and the live targets in play.
    /// </summary>
    public string Screen()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var t in Walk(Canvas, true))
        {
            // Canvas itself has depth 0, and each level below it indents two more spaces.
            int depth = 0;
            for (var p = t; p != Canvas; p = p.parent)
            {
                depth++;
            }
            sb.Append(new string(' ', 2 * depth)).Append(t.name);
            var text = t.GetComponent<TextWrapper>();
            var counter = t.GetComponent<UIIncrementableCounter>();
            var gauge = t.GetComponent<UIIncrementableGauge>();
            var image = t.GetComponent<Image>();
            // A text is shown in place of a counter; the gauge and image parts are added whether
            // or not either one appears.
            if (text != null)
            {
                sb.Append(" \"").Append(text.text).Append('"');
            }
            else if (counter != null)
            {
                sb.Append(' ').Append(counter.Value);
            }
            if (gauge != null)
            {
                sb.Append(" gauge ").Append(Show(gauge.Value));
            }
            if (image != null)
            {
                // Fill is shown only below 1, and a colour is shown only when it is not pure
                // white.
                sb.Append(image.sprite != null ? " sprite " + image.sprite.name : "").Append(image.fillAmount < 1 ? " fill " + Show(image.fillAmount) : "");
                sb.Append(image.color.Equals(Color.white) ? "" : " " + ColorName(image.color));
            }
            sb.Append(Flags(t.GetComponent<Animator>()));
            sb.Append(t.GetComponent<Button>() != null ? " [button]" : "").Append('\n');
        }
        sb.Append("camera").Append(Flags(Core.cam.GetComponent<Animator>())).Append('\n');
        sb.Append("canon at ").Append(Show(Core.CurrentCanon.transform.position)).Append('\n');
        // Dead targets are left out; a subclass is named in parentheses, and hits are shown only
        // when more than one remains.
        foreach (var target in Instances.GetComponentsInChildren<HitTarget>().Where(h => !h.Dead))
        {
            sb.Append("target ").Append(target.name).Append(target.GetType() != typeof(HitTarget) ? " (" + target.GetType().Name + ")" : "")
                .Append(" at ").Append(Show(target.transform.position))
                .Append(target.RemainingHitCount > 1 ? " hits " + target.RemainingHitCount : "").Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>The flags an animator was given (the stand-in keeps them as named bools and ints).</summary>
    static string Flags(Animator animator)
    {
        if (animator == null)
        {
            return "";
        }
        // Every dictionary field on the Animator is read; true bools show by name, false ones are
        // dropped, and other values show as key=value, sorted by ordinal key for stable output:
        // Open true, Shake false and Step 2 give [Open Step=2].
        var shown = typeof(Animator).GetFields(AnyField).Select(f => f.GetValue(animator)).OfType<IDictionary>()
            .SelectMany(d => d.Keys.Cast<string>().Select(k => (k, d[k])))
            .Where(p => !(p.Item2 is bool b) || b).OrderBy(p => p.k, StringComparer.Ordinal)
            .Select(p => p.Item2 is bool ? p.k : p.k + "=" + p.Item2);
        return shown.Any() ? " [" + string.Join(" ", shown) + "]" : "";
    }

    static string ColorName(Color c)
    {
        // Palette's nearest entry by summed RGB distance is chosen, with alpha ignored; OrderBy is
        // stable, so ties go to the entry that comes first.
        return Palette.OrderBy(p => Mathf.Abs(p.Value.r - c.r) + Mathf.Abs(p.Value.g - c.g) + Mathf.Abs(p.Value.b - c.b)).First().Key;
    }
}
