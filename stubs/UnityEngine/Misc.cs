// Stand-in for the rest of the Unity engine (UnityEngine): rigidbody, rendering assets, Time, Debug, Application, yield instructions, Resources and Input.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum ForceMode
{
    Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5
}

// No physics integration: forces only change the velocity.
public class Rigidbody : Component
{
    public float mass = 1f;

    public Vector3 velocity { get; set; }
    public Vector3 position { get => transform.position; set => transform.position = value; }
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    /// <summary>
    /// Sets the position at once, whereas Unity moves the body during the next physics step.
    /// </summary>
    public void MovePosition(Vector3 position) => this.position = position;

    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
    {
        velocity += mode switch
        {
            ForceMode.Force => force * Time.fixedDeltaTime / mass,
            ForceMode.Acceleration => force * Time.fixedDeltaTime,
            ForceMode.Impulse => force / mass,
            _ => force,
        };
    }
}

public class Camera : Behaviour
{
}

public class Material : Object
{
}

public class Sprite : Object
{
    private Sprite()
    {
    }

    /// <summary>
    /// Ignores all three arguments and returns a sprite with no texture, rect or pivot, whereas
    /// Unity builds the sprite from them.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
}

public class Texture2D : Object
{
    /// <summary>
    /// The size is ignored and no pixels exist, unlike Unity, which allocates a texture of that
    /// size.
    /// </summary>
    public Texture2D(int width, int height)
    {
    }
}

public struct Rect
{
    /// <summary>
    /// Stores nothing, so x, y, width and height are lost, unlike Unity's Rect, which keeps all
    /// four.
    /// </summary>
    public Rect(float x, float y, float width, float height)
    {
    }
}

public class SkinnedMeshRenderer : Component
{
    public Material sharedMaterial;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float fixedDeltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static int frameCount { get; internal set; }
}

public enum LogType
{
    Error, Assert, Warning, Log, Exception
}

// Nothing is printed: messages only go to Application.logMessageReceived.
public static class Debug
{
    public static void Log(object message, Object context = null) => Application.Raise(message, LogType.Log);
    public static void LogError(object message, Object context = null) => Application.Raise(message, LogType.Error);
}

public static class Application
{
    public static event Action<string, string, LogType> logMessageReceived;
    public static event Action quitting;

    internal static void Raise(object message, LogType type) => logMessageReceived?.Invoke(message?.ToString() ?? "Null", "", type);
    public static void Quit() => quitting?.Invoke();
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

// Unscaled time equals scaled time here.
public sealed class WaitForSecondsRealtime
{
    internal readonly float seconds;

    public WaitForSecondsRealtime(float time) => seconds = time;
}

public static class Resources
{
    static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();

    public static void Add(string path, Object asset)
    {
        if (asset is GameObject g)
            Engine.Prefab(g);
        assets.Add((path, asset));
    }

    // Folder match: "Prefabs" finds "Prefabs/Gun" but not "PrefabsOld/Gun".
    public static T[] LoadAll<T>(string path) where T : Object
    {
        var folder = path.Trim('/');
        var found = new List<T>();
        foreach (var (assetPath, asset) in assets)
        {
            var item = asset as T ?? (asset as GameObject)?.GetComponent<T>();
            if (item && (folder == "" || assetPath == folder || assetPath.StartsWith(folder + "/")))
                found.Add(item);
        }
        return found.ToArray();
    }

    internal static void Clear() => assets.Clear();
}

public enum KeyCode
{
    W, A, S, D, H, G, Z, Space, LeftShift, LeftControl, Mouse0, Mouse1
}

public static class Input
{
    static readonly HashSet<KeyCode> held = new();
    static readonly Dictionary<KeyCode, int> downFrame = new();

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out var frame) && frame == Time.frameCount;

    public static void SetKey(KeyCode key, bool held)
    {
        if (!held)
            Input.held.Remove(key);
        else if (Input.held.Add(key))
            downFrame[key] = Time.frameCount + 1;
    }

    internal static void Clear()
    {
        held.Clear();
        downFrame.Clear();
    }
}
