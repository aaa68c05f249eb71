using UnityEngine;

public class Seat : MonoBehaviour
{
    public byte m_seatIndex;
    // The driver's seat reads the car's keys; passenger seats have none
    public CarInputHandler inputHandler;
}
