using System.Collections.Generic;

public static class PrefabLoader
{
    /// <summary>
    /// Loads every asset of component type T under the given Resources path into a new list.
    /// </summary>
    public static List<T> LoadAllPrefabsOfType<T>(string path) where T : UnityEngine.MonoBehaviour
    {
        var prefabs = new List<T>();
        prefabs.AddRange(UnityEngine.Resources.LoadAll<T>(path));

        return prefabs;
    }
}
