/*
 * Builds GameObjects in code and wires them together the way a saved scene would. Node creates a
 * UI object or a plain object and stacks UI children downwards in their parent. Prefab passes a
 * new node through PlayerLoop.MakePrefab and keeps the result by name in prefabs, which the
 * command runner and FillSelfFields both read. Buttons and tiles route pointer events through
 * EventTrigger entries, each naming a target object, a method name and its arguments.
 * FillSelfFields belongs at the end of building a scene, once every object and prefab exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// What the Unity editor would do for the scenes: makes objects, prefabs and the scene's wiring of
/// buttons to methods. UI elements stack downwards in their parent, so axis input can move over them.
/// </summary>
static class Host
{
    /// <summary>
    /// Prefabs by name. Making a prefab with a name already present replaces the old entry.
    /// </summary>
    public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static GameObject Node(string name, Transform parent = null, bool ui = true)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            // childCount is read before this object is attached, so the first UI child sits at y
            // 0, the second at -60 and the third at -120. Plain objects start at the parent's
            // origin, and SetParent with false keeps these values as local ones.
            go.transform.localPosition = ui ? new Vector3(0, -60 * parent.childCount) : Vector3.zero;
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    public static T Add<T>(this GameObject go) where T : Component => go.AddComponent<T>();

    public static GameObject Prefab(string name, bool ui = true) => prefabs[name] = PlayerLoop.MakePrefab(Node(name, null, ui));

    /// <summary>A window in the scene, hidden until its controller opens it.</summary>
    public static T SceneWindow<T>(string name, Transform parent) where T : Component
    {
        var go = Node(name, parent);
        // The object is switched off before its component is added.
        go.SetActive(false);
        return go.Add<T>();
    }

    public static Text Label(Transform parent, string name, string text = "")
    {
        var label = Node(name, parent).Add<Text>();
        label.text = text;
        // Labels and pictures take no raycasts, so a click lands on the button or tile they cover.
        label.raycastTarget = false;
        return label;
    }

    public static Image Picture(Transform parent, string name, Sprite sprite = null)
    {
        var image = Node(name, parent).Add<Image>();
        image.sprite = sprite;
        image.raycastTarget = false;
        return image;
    }

    public static Common.Account.InputFieldHolder Field(Transform parent, string name, string hint)
    {
        var go = Node(name, parent);
        var holder = go.Add<Common.Account.InputFieldHolder>();
        // The field's first child is a label showing the field's name, followed by the input and
        // then the message label, which starts out empty; the hint is stored as the holder's
        // default message.
        Label(go.transform, "Label", name);
        holder.inputField = Node("Input", go.transform).Add<InputField>();
        holder.messageText = Label(go.transform, "Message");
        holder.defaultMessage = hint;
        return holder;
    }

    /// <summary>A raycast-target image that calls target.method(args) when clicked.</summary>
    public static GameObject Button(Transform parent, string label, Object target, string method, params object[] args)
    {
        var go = Node(label, parent);
        // Unlike labels, the button's own Image keeps the default raycast setting, so the button
        // itself receives the click.
        go.Add<Image>().sprite = Assets.Sprite("button");
        Label(go.transform, "Label", label);
        On(go, EventTriggerType.PointerClick, target, method, args);
        return go;
    }

    public static Tile MakeTile(Transform parent, string name, Sprite sprite, Object target, string method, params object[] args)
    {
        var go = Node(name, parent);
        var tile = go.Add<Tile>();
        tile.image = go.Add<Image>();
        tile.image.sprite = sprite;
        Label(go.transform, "Label", name);
        // Hover events go to the tile's own handlers, while the click goes to the caller's target.
        On(go, EventTriggerType.PointerEnter, tile, "OnPointerEnter");
        On(go, EventTriggerType.PointerExit, tile, "OnPointerExit");
        On(go, EventTriggerType.PointerClick, target, method, args);
        return tile;
    }

    public static void On(GameObject go, EventTriggerType type, Object target, string method, params object[] args)
    {
        // Reuses a trigger the object already has, so several event types can share it.
        var trigger = go.GetComponent<EventTrigger>() ?? go.Add<EventTrigger>();
        // Only one entry per event type is kept. A later On call for the same type replaces the
        // earlier one, so a PointerEnter added after MakeTile takes over from the tile's
        // OnPointerEnter.
        trigger.triggers.RemoveAll(t => t.eventID == type);
        trigger.triggers.Add(new EventTrigger.Entry { eventID = type, target = target, method = method, arguments = args });
    }

    /// <summary>Sets a field the inspector would, private [SerializeField] ones included.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>Points the scripts' own gameObject and transform fields at their object, as their scenes do.</summary>
    public static void FillSelfFields()
    {
        // Starts from parentless scene objects plus every prefab; the children search below
        // includes inactive objects, so hidden windows are filled too.
        var roots = PlayerLoop.SceneObjects.Where(go => go.transform.parent == null).Concat(prefabs.Values);
        foreach (var component in roots.SelectMany(go => go.GetComponentsInChildren<MonoBehaviour>(true)))
            foreach (var field in component.GetType().GetFields().Where(f => f.GetValue(component) == null))
                if (field.Name == "gameObject" && field.FieldType == typeof(GameObject))
                    field.SetValue(component, component.gameObject);
                else if (field.Name == "transform" && field.FieldType.IsInstanceOfType(component.transform))
                    field.SetValue(component, component.transform);
    }
}
