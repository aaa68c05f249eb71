using UnityEngine;

namespace TABG.VFX
{
    public class PhysicsEffects : MonoBehaviour
    {
        [SerializeField]
        private float m_TaseTime = 2f;

        // A tase caps the player's standing for a while
        public void Tase(float multiplier)
        {
            var standing = GetComponent<Standing>();
            var time = m_TaseTime * multiplier;
            if (standing.forceCapTime < time)
                standing.forceCapTime = time;
        }
    }
}
