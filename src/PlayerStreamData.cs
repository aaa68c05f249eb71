using UnityEngine;

public class PlayerStreamData : MonoBehaviour
{
    private Streamer m_terrainLOD0Streamer;

    public int PositionX;
    public int PositionY;
    public int PositionZ;

    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find matches only active objects by exact name. If this object is missing at
        // Start, GetComponent throws.
        m_terrainLOD0Streamer = GameObject.Find("Terrain_LOD0_Streamer").GetComponent<Streamer>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        PositionX = m_terrainLOD0Streamer.PositionX;
        PositionY = m_terrainLOD0Streamer.PositionY;
        PositionZ = m_terrainLOD0Streamer.PositionZ;
    }
}
