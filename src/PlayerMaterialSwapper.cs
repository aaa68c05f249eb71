using UnityEngine;

public class PlayerMaterialSwapper : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer m_normalRenderer;
    [SerializeField]
    private SkinnedMeshRenderer m_buffRenderer;


    /// <summary>
    /// Applies one material to both the normal and buff skinned renderers as their shared material.
    /// </summary>
    public void SetMaterial(Material m){
        m_normalRenderer.sharedMaterial = m;
        m_buffRenderer.sharedMaterial = m;
    }
}
