using UnityEngine;

public class Gun : MonoBehaviour
{
    // 0 single, 1 burst, 2 full auto
    public int currentFireMode;
    public int bullets;
    public GameObject m_ammoType;
}
