// Stand-ins for the packages and assets the game uses besides the engine: TextMesh Pro, Unity UI, Post Processing, FMOD and World Streamer.
using System.Collections.Generic;
using UnityEngine;

// Stand-in for TextMesh Pro (TMPro): a text label.
namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }
}

// Stand-in for Unity UI (UnityEngine.UI): an image showing a sprite.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

// Stand-in for the Post Processing Stack v1 (UnityEngine.PostProcessing): the camera effect component.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
    }
}

// Stand-in for FMOD for Unity (FMODUnity): one-shot sounds are recorded in Played instead of heard.
namespace FMODUnity
{
    public class StudioListener : MonoBehaviour
    {
    }

    public static class RuntimeManager
    {
        public static readonly List<string> Played = new();

        public static void PlayOneShot(string eventPath, Vector3 position = default)
        {
            Played.Add(eventPath);
        }
    }
}

// Stand-in for the World Streamer asset (global namespace): tracks the grid cell the player stands in.
public class Streamer : MonoBehaviour
{
    public Transform player;
    public Vector3 cellSize = new Vector3(100, 100, 100);
    public int PositionX, PositionY, PositionZ;

    void Update()
    {
        if (player == null)
            return;
        var p = player.position;
        PositionX = Mathf.FloorToInt(p.x / cellSize.x);
        PositionY = Mathf.FloorToInt(p.y / cellSize.y);
        PositionZ = Mathf.FloorToInt(p.z / cellSize.z);
    }
}
