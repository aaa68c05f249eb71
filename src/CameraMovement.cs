/*
 * Each frame copies IsADS from the InputHandler on this object or a parent into ADS.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public bool ADS;

    private InputHandler m_InputHandler;

    void Awake()
    {
        m_InputHandler = GetComponentInParent<InputHandler>();
    }

    void Update()
    {
        ADS = m_InputHandler.IsADS;
    }
}
