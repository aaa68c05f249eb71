using UnityEngine;

public class Standing : MonoBehaviour
{
    // Seconds left during which the standing force is capped
    public float forceCapTime;

    void Update()
    {
        if (forceCapTime > 0)
            forceCapTime = Mathf.Clamp(forceCapTime - Time.deltaTime, 0, forceCapTime);
    }
}
