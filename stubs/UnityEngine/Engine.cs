// Stand-in for the Unity engine's player loop (UnityEngine): the host steps frames, runs lifecycle methods and coroutines, clones with Instantiate and sets fields as scene loading does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Runs the imitation player loop on shared static lists. Each Step advances the clock and starts
/// components not yet started. It then runs FixedUpdate, Update, due coroutines and LateUpdate.
/// Clone copies a GameObject tree for Instantiate, and Reset clears every list, time, input,
/// resources and recorded sounds. Unity sends OnEnable and OnDisable, but this loop never does.
/// </summary>
public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<MonoBehaviour> behaviours = new();
    static readonly List<Coroutine> coroutines = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static double clock;

    public static void Step(float deltaTime)
    {
        Time.frameCount++;
        Time.deltaTime = Time.unscaledDeltaTime = Time.fixedDeltaTime = deltaTime;
        Time.time = (float)(clock += deltaTime);
        foreach (var mb in behaviours.ToArray())
        {
            if (!mb.started && Live(mb))
            {
                mb.started = true;
                // The return value is dropped, so a Start that returns IEnumerator never runs its
                // body, while Unity runs such a Start as a coroutine.
                Call(mb, "Start");
            }
        }
        // FixedUpdate runs exactly once per Step with the frame's delta time, while Unity runs it
        // zero or more times per frame on its own fixed timestep.
        Phase("FixedUpdate");
        Phase("Update");
        Prune();
        // A small tolerance keeps summed frame times from missing a WaitForSeconds by a rounding error.
        foreach (var co in coroutines.ToArray())
            if (!co.done && co.frame < Time.frameCount && clock + 1e-6 >= co.resumeAt)
                Advance(co);
        coroutines.RemoveAll(c => c.done);
        Phase("LateUpdate");
    }

    public static GameObject Prefab(GameObject root)
    {
        root.asset = true;
        Prune();
        return root;
    }

    public static void SetField(Object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, Declared);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    public static void Reset()
    {
        foreach (var g in objects.ToArray())
            Object.Destroy(g);
        objects.Clear();
        behaviours.Clear();
        coroutines.Clear();
        clock = Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.fixedDeltaTime = Time.frameCount = 0;
        Input.Clear();
        Resources.Clear();
        FMODUnity.RuntimeManager.Played.Clear();
    }

    static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.awoken && mb.go.activeInHierarchy;

    static void Phase(string method)
    {
        foreach (var mb in behaviours.ToArray())
            if (mb.started && Live(mb))
                Call(mb, method);
    }

    static object Call(MonoBehaviour mb, string method)
    {
        var key = (mb.GetType(), method);
        if (!methods.TryGetValue(key, out var m))
        {
            for (var t = key.Item1; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(method, Declared, null, Type.EmptyTypes, null);
            methods[key] = m;
        }
        return m?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    // Awake, once, for each component of g and its descendants now active in the hierarchy.
    internal static void Wake(GameObject g)
    {
        foreach (var c in g.components.ToArray())
        {
            if (c is MonoBehaviour mb && !mb.awoken && !mb.dying && mb.go == g && g.activeInHierarchy)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
        }
        foreach (var child in g.tr.children.ToArray())
            if (child.parentT == g.tr && child.go.activeInHierarchy)
                Wake(child.go);
    }

    internal static void Kill(Component c)
    {
        c.dying = true;
        if (c is MonoBehaviour mb && mb.awoken)
            Call(mb, "OnDestroy");
        c.go.components.Remove(c);
        behaviours.Remove(c as MonoBehaviour);
        c.destroyed = true;
    }

    internal static List<Object> SceneObjects()
    {
        var found = new List<Object>();
        foreach (var g in objects.FindAll(g => g.activeInHierarchy))
        {
            found.Add(g);
            found.AddRange(g.components);
        }
        return found;
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        var co = new Coroutine { owner = owner, routine = routine };
        coroutines.Add(co);
        Advance(co);
        return co;
    }

    static void Advance(Coroutine co)
    {
        co.frame = Time.frameCount;
        co.done = !co.routine.MoveNext();
        var y = co.routine.Current;
        co.resumeAt = y is WaitForSeconds w ? clock + w.seconds : y is WaitForSecondsRealtime r ? clock + r.seconds : 0;
    }

    // Stops the coroutines whose owner is destroyed or no longer active in the hierarchy.
    internal static void Prune()
    {
        foreach (var co in coroutines)
            co.done |= co.owner == null || !co.owner.go.activeInHierarchy;
    }

    internal static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? pose) where T : Object
    {
        var source = original == null ? null : original as GameObject ?? (original as Component)?.go;
        if (source == null)
            throw new ArgumentException("Instantiate clones a live GameObject or component.");
        var map = new Dictionary<Object, Object>();
        var root = CloneTree(source, map);
        foreach (var pair in map)
            if (!(pair.Key is GameObject || pair.Key is Transform))
                CopyFields(pair.Key, pair.Value, map);
        root.name = source.name + "(Clone)";
        root.tr.Link(parent);
        if (pose is (Vector3 position, Quaternion rotation))
        {
            root.tr.position = position;
            root.tr.rotation = rotation;
        }
        Wake(root);
        return (T)map[original];
    }

    static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
    {
        var g = new GameObject(source.name, source.tr is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
        g.active = source.active;
        map[source] = g;
        map[source.tr] = g.tr;
        g.tr.position = source.tr.position;
        g.tr.rotation = source.tr.rotation;
        if (source.tr is RectTransform rect)
            ((RectTransform)g.tr).sizeDelta = rect.sizeDelta;
        foreach (var c in source.components.FindAll(c => !(c is Transform)))
            g.Attach((Component)(map[c] = (Component)Activator.CreateInstance(c.GetType(), true)));
        foreach (var child in source.tr.children)
            CloneTree(child.go, map).tr.Link(g.tr);
        return g;
    }

    // Serialized fields: public and not readonly nor [NonSerialized], or [SerializeField].
    static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
    {
        for (var t = source.GetType(); t != typeof(Object); t = t.BaseType)
        {
            foreach (var f in t.GetFields(Declared))
                if ((f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField)))
                    f.SetValue(target, Remap(f.GetValue(source), map));
        }
    }

    // References into the cloned hierarchy point at the clone; arrays and lists become new collections.
    static object Remap(object value, Dictionary<Object, Object> map)
    {
        if (value is Object o)
            return map.TryGetValue(o, out var copy) ? copy : o;
        if (value is Array array && array.Rank == 1)
        {
            var copy = (Array)array.Clone();
            for (int i = 0; i < copy.Length; i++)
                copy.SetValue(Remap(copy.GetValue(i), map), i);
            return copy;
        }
        if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
        {
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (var item in list)
                copy.Add(Remap(item, map));
            return copy;
        }
        // A field holding a plain class instance that is not an Object, array or List keeps the
        // same reference in the clone, while Unity copies [Serializable] class fields by value.
        return value;
    }
}
