// Stand-in for the Unity engine (UnityEngine): objects, GameObjects, components and a plain Transform (world position and rotation only, no local space: children do not follow their parent).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Imitates Unity's object model with plain lists: each GameObject holds its components and a
/// Transform, and each Transform holds its children. == treats destroyed objects as null, and
/// Destroy, SetActive, SetParent and AddComponent call into Engine to run Awake or OnDestroy and to
/// stop coroutines.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

public class Object
{
    string objectName;
    internal bool dying, destroyed;

    public virtual string name { get => objectName; set => objectName = value; }

    static bool Dead(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);
    public override string ToString() => name;

    // Immediate here; Unity defers the destruction to the end of the frame.
    public static void Destroy(Object obj)
    {
        if (obj is null || obj.dying)
            return;
        if (obj is Transform)
            throw new InvalidOperationException("Destroy the GameObject, not its Transform.");
        obj.dying = true;
        if (obj is GameObject g)
        {
            foreach (var child in g.tr.children.ToArray())
                Destroy(child.go);
            foreach (var c in g.components.ToArray())
                Engine.Kill(c);
            g.tr.Link(null);
            Engine.objects.Remove(g);
        }
        else if (obj is Component c)
            Engine.Kill(c);
        obj.destroyed = true;
        Engine.Prune();
    }

    // One scene only: nothing is ever unloaded.
    public static void DontDestroyOnLoad(Object target)
    {
    }

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    public static Object FindObjectOfType(Type type) => Engine.SceneObjects().Find(type.IsInstanceOfType);
    public static T[] FindObjectsOfType<T>() => Engine.SceneObjects().FindAll(o => o is T).ConvertAll(o => (T)(object)o).ToArray();
    public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, (position, rotation));
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal Transform tr;
    internal bool active = true, asset;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name) : this(name, Type.EmptyTypes)
    {
    }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
        Engine.objects.Add(this);
        foreach (var type in components)
            if (type != typeof(RectTransform) && type != typeof(Transform))
                AddComponent(type);
    }

    public Transform transform => tr;
    public bool activeSelf => active;

    public bool activeInHierarchy
    {
        get
        {
            var t = tr;
            for (; t.parentT != null; t = t.parentT)
                if (!t.go.active)
                    return false;
            return t.go.active && !t.go.asset && !t.go.destroyed;
        }
    }

    internal void Attach(Component c)
    {
        c.go = this;
        tr ??= c as Transform;
        components.Add(c);
        if (c is MonoBehaviour mb)
            Engine.behaviours.Add(mb);
    }

    public void SetActive(bool value)
    {
        active = value;
        Engine.Wake(this);
        Engine.Prune();
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        var c = (Component)Activator.CreateInstance(componentType, true);
        Attach(c);
        Engine.Wake(this);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

    // Depth first, self first; inactive GameObjects and what is under them are skipped unless includeInactive.
    void Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly)
    {
        if (!includeInactive && !active)
            return;
        found.AddRange(components.FindAll(type.IsInstanceOfType));
        foreach (var child in tr.children)
        {
            if (firstOnly && found.Count > 0)
                return;
            child.go.Collect(type, includeInactive, found, firstOnly);
        }
    }

    public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

    public Component GetComponentInChildren(Type type, bool includeInactive = false)
    {
        var found = new List<Component>();
        Collect(type, includeInactive, found, true);
        return found.Count > 0 ? found[0] : null;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var found = new List<Component>();
        Collect(typeof(T), includeInactive, found, false);
        return found.ConvertAll(c => (T)(object)c).ToArray();
    }

    public T GetComponentInParent<T>()
    {
        var t = tr;
        while (t != null && t.go.GetComponent(typeof(T)) == null)
            t = t.parentT;
        return t == null ? default : t.go.GetComponent<T>();
    }

    /// <summary>
    /// This matches only by the whole name, while Unity treats a name containing '/' as a path
    /// through the hierarchy.
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.Find(g => g.name == name && g.activeInHierarchy);
}

public class Component : Object
{
    internal GameObject go;

    public GameObject gameObject => go;
    public Transform transform => go.tr;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public Component GetComponent(Type type) => go.GetComponent(type);
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public Component GetComponentInChildren(Type type, bool includeInactive = false) => go.GetComponentInChildren(type, includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    /// <summary>
    /// Setting this field only changes whether the loop calls the component, while Unity also sends
    /// OnEnable or OnDisable.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
}

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal int frame;
    internal double resumeAt;
    internal bool done;
}

public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new();

    public Vector3 position { get; set; }
    public Quaternion rotation { get; set; } = Quaternion.identity;
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Transform parent { get => parentT; set => SetParent(value, true); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    internal void Link(Transform newParent)
    {
        parentT?.children.Remove(this);
        parentT = newParent;
        newParent?.children.Add(this);
    }

    // Positions are world positions, so worldPositionStays changes nothing here.
    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        Link(parent);
        Engine.Wake(go);
        Engine.Prune();
    }

    public Transform Find(string name)
    {
        var t = this;
        foreach (var part in name.Split('/'))
            t = t?.children.Find(c => c.go.name == part);
        return t;
    }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta { get; set; }
}
