/*
 * Publishes the most recently awakened instance in a static field and forwards lockout requests to
 * its screen.
 */
using UnityEngine;

public class InventoryUI : MonoBehaviour
{
    public static InventoryUI instance;

    [SerializeField]
    private UILockedOutScreen m_LockedOutScreen;

    void Awake()
    {
        instance = this;
    }

    public void PlayLockoutScreen(UILockedOutScreen.LockedDoorMode mode, float seconds)
    {
        m_LockedOutScreen.Play(mode, seconds);
    }
}
