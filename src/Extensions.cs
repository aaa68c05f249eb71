/*
 * Small helpers: testing and setting a byte's bits, a depth-first child search by name, destroying
 * all children, and getting or adding a component.
 */
using UnityEngine;

public static class Extensions
{
    public static bool IsBitSet(this byte b, int bit)
    {
        // Example: b = 5 (binary 101) has bits 0 and 2 set and bit 1 clear.
        return (b & (1 << bit)) != 0;
    }

    public static byte SetBit(this byte b, int bit)
    {
        return (byte)(b | (1 << bit));
    }

    public static Transform FindChildRecursively(this Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            // Depth-first: a child's whole subtree is searched before its next sibling, so the
            // first match in that order wins.
            var found = child.name == name ? child : child.FindChildRecursively(name);
            if (found)
                return found;
        }
        return null;
    }

    public static void Clear(this Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    public static T FetchComponent<T>(this GameObject gameObject) where T : Component
    {
        var component = gameObject.GetComponent<T>();
        return component ? component : gameObject.AddComponent<T>();
    }
}
