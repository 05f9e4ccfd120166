// The start: plays the host's part that Unity plays (no scene files and no engine here). It builds the first
// scene's objects, lets the engine stand-in's loop run them, then reads taps from standard input and prints
// what changed on screen in place of a renderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    static readonly Assembly game = typeof(UIManager).Assembly;
    static readonly System.Type[] firstScene = { typeof(OpenGameData), typeof(Loading), typeof(ADManager), typeof(IAPManager), typeof(AudioHandler), typeof(UIManager),
        // The managers the screens read through their static instance.
        typeof(DataManager), typeof(GameData), typeof(GameLogic), typeof(LevelManager), typeof(LevelController), typeof(PlayerMovement), typeof(GameplayCamera),
        typeof(TimeLimitedOfferManager), typeof(EffectsManager), typeof(VFXManager), typeof(ColorsManager), typeof(AudioManager), typeof(UISave), typeof(Database),
        typeof(UICells), typeof(UICustomization), typeof(UIPlayer), typeof(UITransition), typeof(UIFlyingText) };

    public static void Main()
    {
        var roots = new List<GameObject>();
        foreach (System.Type type in firstScene)
        {
            // Each root starts inactive, so no component on it wakes or enables before Fill has
            // set its references.
            GameObject go = Inactive(type.Name, null);
            go.AddComponent(type);
            // The IAPManager root also carries an IAPHandler, so both components live on one
            // object.
            if (type == typeof(IAPManager)) go.AddComponent<IAPHandler>();
            roots.Add(go);
        }
        // Every serialized field of UIManager whose type is a game MonoBehaviour gets its own
        // root, named after the field. Fill's lookup of the scene's object for a game type then
        // finds these screens instead of making a blank child for them.
        foreach (FieldInfo field in Serialized(typeof(UIManager)))
            if (field.FieldType.Assembly == game && typeof(MonoBehaviour).IsAssignableFrom(field.FieldType))
                roots.Add(Inactive(field.Name, null).AddComponent(field.FieldType).gameObject);
        // Fill runs only after every root exists. A reference to another scene type then resolves
        // to that root's component whatever the order of firstScene.
        foreach (GameObject root in roots)
            foreach (MonoBehaviour mb in root.GetComponents<MonoBehaviour>())
                Fill(mb, mb.transform);
        // The level the scene holds, which a restart turns back on, and the Skin on its player.
        LevelManager levelManager = Object.FindObjectOfType<LevelManager>(true);
        // The levels list already exists here, since Fill creates a list for any null list field.
        levelManager.levels.Add(Inactive("level", null));
        // This needs the earlier Fill, which set playerController. The Skin's own fields are then
        // filled as children of the player's transform.
        Fill(levelManager.playerController.gameObject.AddComponent<Skin>(), levelManager.playerController.transform);
        // The snapshot is taken while everything is still inactive, so the first print lists what
        // activation and the first run changed, such as "  object LevelManager: shown".
        Dictionary<(Object, string), string> shown = Drawn();
        // Roots are switched on in the order they were added: firstScene's order first, then
        // UIManager's screens.
        foreach (GameObject root in roots) root.SetActive(true);
        EngineLoop.Run(3f);
        // The returned snapshot becomes the new baseline, so each print lists only what changed
        // since the last one.
        shown = PrintChanges(shown);

        string line;
        // Each input line is one command, read until standard input ends.
        while ((line = Console.ReadLine()) != null)
        {
            // "DataManager.AddMoney 50  false" gives three words, since repeated spaces are
            // dropped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line);
            // A failing command is printed and the loop goes on. Reflection wraps an exception
            // thrown by the called method in a TargetInvocationException, so the inner one is
            // shown.
            try
            {
                // "wait 1.5" runs the loop with 1.5. The invariant culture makes the dot the
                // decimal mark on any locale, and a missing number throws into the catch below.
                if (words[0] == "wait") EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                else
                {
                    Tap(words[0], words.Skip(1).ToArray());
                    // One step after the call lets work the call started get a frame before the
                    // screen is compared.
                    EngineLoop.Step();
                }
            }
            catch (Exception e) { Console.WriteLine("Error: " + (e is TargetInvocationException t ? t.InnerException : e)); }
            // This runs even after an error, since a call may change the screen before it throws.
            shown = PrintChanges(shown);
        }
    }

    // What a button's click does: the public instance method on the scene's object of that type; trailing defaults may be left out.
    static void Tap(string call, string[] args)
    {
        // The last dot splits type from method, so "DataManager.AddMoney" gives "DataManager" and
        // "AddMoney".
        int dot = call.LastIndexOf('.');
        // Types match by simple name only, so a type inside a namespace, like Hospital's
        // Procedure, is found as "Procedure", and the first match wins.
        System.Type type = game.GetTypes().FirstOrDefault(t => t.Name == call.Substring(0, dot))
            ?? throw new ArgumentException("no type " + call.Substring(0, dot));
        // This takes the first method with the name whose extra parameters all have defaults;
        // inherited public methods count too. "DataManager.AddMoney 50" finds none, because the
        // bool has no default, while "DataManager.AddMoney 50 true" matches.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == call.Substring(dot + 1) && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue))
            ?? throw new ArgumentException("no public instance " + call + " taking " + args.Length + " arguments");
        // The target is the first object of that type, inactive ones included.
        object target = Object.FindObjectOfType(type, true) ?? throw new ArgumentException("no " + type.Name + " in the scene");
        ParameterInfo[] parameters = method.GetParameters();
        // Every slot starts at the declared default, so parameters left out keep it and given ones
        // are overwritten below.
        object[] values = parameters.Select(p => p.DefaultValue).ToArray();
        for (int i = 0; i < args.Length; i++)
        {
            System.Type p = parameters[i].ParameterType;
            // Enums parse by name, ignoring case. A Unity object parameter ignores the word and
            // takes the scene's first object of that type. Anything else goes through Convert with
            // the invariant culture, so "50" becomes 50 for an int and "true" becomes true for a
            // bool.
            values[i] = p.IsEnum ? Enum.Parse(p, args[i], true)
                : typeof(Object).IsAssignableFrom(p) ? Object.FindObjectOfType(p, true)
                : Convert.ChangeType(args[i], p, CultureInfo.InvariantCulture);
        }
        method.Invoke(target, values);
    }

    static GameObject Inactive(string name, Transform parent)
    {
        // Every object gets a RectTransform, so code that treats its transform as one finds it.
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        // Passing false keeps the new object's local position, rotation and scale instead of
        // adjusting them to keep its world placement.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static IEnumerable<FieldInfo> Serialized(System.Type type)
    {
        // Fields count when they are public or marked SerializeField, are not NonSerialized and
        // are not readonly. The walk climbs base types only while they belong to the game
        // assembly, so engine base classes add nothing; DeclaredOnly keeps each field from being
        // listed once per level.
        for (System.Type t = type; t != null && t.Assembly == game; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                    yield return f;
    }

    // The references a scene would hold, also inside its data classes: the scene's object of a game type, else a new blank one; art a placeholder.
    static void Fill(object owner, Transform at)
    {
        foreach (FieldInfo field in Serialized(owner.GetType()))
        {
            System.Type type = field.FieldType;
            object value = field.GetValue(owner);
            // A nested game data class that is already set, such as PlayerController's
            // transformController, is filled in turn under the same parent. This happens before
            // the null check, so its own empty fields are filled too. Unity objects are not
            // entered here.
            if (value != null && type.IsClass && type.Assembly == game && !(value is Object)) Fill(value, at);
            // Fields already holding a value are kept. Interfaces are skipped, since there is no
            // concrete type to pick for them.
            if (value != null || type.IsInterface) continue;
            if (type == typeof(GameObject)) value = Inactive(field.Name, at);
            else if (typeof(Component).IsAssignableFrom(type))
            {
                // A game component reuses the scene's existing one, inactive included. An engine
                // component such as Image is always made new.
                value = type.Assembly == game ? Object.FindObjectOfType(type, true) : null;
                if (value == null)
                {
                    // For an abstract type, the first concrete subclass in that type's assembly is
                    // used; First throws if there is none.
                    System.Type concrete = type.IsAbstract ? type.Assembly.GetTypes().First(t => !t.IsAbstract && type.IsAssignableFrom(t)) : type;
                    GameObject go = Inactive(field.Name, at);
                    // A button as the scene draws it: an Image, and a label MonkeyWrench sets.
                    if (typeof(Selectable).IsAssignableFrom(concrete))
                    {
                        go.AddComponent<Image>();
                        go.AddComponent<MonkeyWrench>();
                        Inactive("label", go.transform).AddComponent<TextMeshProUGUI>().gameObject.SetActive(true);
                    }
                    // The object is active itself, but it only runs once every parent up to its
                    // root is switched on.
                    var component = go.AddComponent(concrete);
                    component.gameObject.SetActive(true);
                    value = component;
                    // The new component was added before its Fill, so a field of its own type
                    // finds it instead of making yet another.
                    if (component is MonoBehaviour mb && concrete.Assembly == game) Fill(mb, mb.transform);
                }
            }
            else if (typeof(Object).IsAssignableFrom(type)) value = Resources.Load("placeholder/" + field.Name, type);
            else if (type == typeof(string)) value = "";
            else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
            else if (!type.IsValueType && type.GetConstructor(System.Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type)) value = Activator.CreateInstance(type);
            if (value != null) field.SetValue(owner, value);
        }
    }

    // What a renderer would draw: texts, shown objects, canvas-group alphas and image colours.
    static Dictionary<(Object, string), string> Drawn()
    {
        // Keys pair an object with a property name, so several properties of one object stay
        // apart.
        var state = new Dictionary<(Object, string), string>();
        // This uses activeSelf, so a child still reads "shown" while its parent is hidden.
        foreach (GameObject go in Object.FindObjectsOfType<GameObject>(true)) state[(go, "object")] = go.activeSelf ? "shown" : "hidden";
        // TextMeshPro and legacy texts share the "text" key. The quotes make an empty text visible
        // as "".
        foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>(true)) state[(text, "text")] = "\"" + text.text + "\"";
        foreach (Text text in Object.FindObjectsOfType<Text>(true)) state[(text, "text")] = "\"" + text.text + "\"";
        // At most three decimals are kept, so 0.5 prints "0.5" and 1 prints "1", and steps smaller
        // than that don't show as changes.
        foreach (CanvasGroup group in Object.FindObjectsOfType<CanvasGroup>(true)) state[(group, "alpha")] = group.alpha.ToString("0.###", CultureInfo.InvariantCulture);
        foreach (Image image in Object.FindObjectsOfType<Image>(true)) state[(image, "colour")] = image.color.ToString();
        return state;
    }

    /// <summary>
    /// Only new or changed entries print; entries gone since the last snapshot are not reported.
    /// </summary>
    static Dictionary<(Object, string), string> PrintChanges(Dictionary<(Object, string), string> before)
    {
        Dictionary<(Object, string), string> now = Drawn();
        foreach (var entry in now)
            if (!before.TryGetValue(entry.Key, out string old) || old != entry.Value)
                Console.WriteLine("  " + entry.Key.Item2 + " " + Path(entry.Key.Item1) + ": " + entry.Value);
        return now;
    }

    static string Path(Object o)
    {
        // Anything that is not a GameObject must be a Component here, which every key Drawn makes
        // is.
        Transform t = o is GameObject go ? go.transform : ((Component)o).transform;
        string path = t.name;
        // Parent names go in front, so a label under a button under a root prints as
        // "root/button/label".
        for (t = t.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }
}
