/*
 * GetRipt hides the normal body and shows the buff body; both must be assigned.
 */
using UnityEngine;

public class Gains : MonoBehaviour
{
    [SerializeField]
    private GameObject m_NormalBody;
    [SerializeField]
    private GameObject m_BuffBody;

    public void GetRipt()
    {
        m_NormalBody.SetActive(false);
        m_BuffBody.SetActive(true);
    }
}
