using UnityEngine;

public class SetActiveOnAwake : MonoBehaviour
{
    [SerializeField]
    private bool m_active = false;

    /// <summary>
    /// Sets this GameObject's active state to m_active, which defaults to false and so hides it.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(m_active);
    }
}
