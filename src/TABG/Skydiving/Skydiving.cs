/*
 * Launches a whole body by adding the same velocity change to each rigidbody in its children.
 */
using UnityEngine;

namespace TABG.Skydiving
{
    public class Skydiving : MonoBehaviour
    {
        [SerializeField]
        private float m_LaunchSpeed = 20f;

        public void Launch(Vector3 direction)
        {
            foreach (var rig in GetComponentsInChildren<Rigidbody>())
            {
                // VelocityChange ignores mass, so each body gains direction times m_LaunchSpeed.
                // With the default of 20, a unit direction adds 20 units per second.
                rig.AddForce(direction * m_LaunchSpeed, ForceMode.VelocityChange);
            }
        }
    }
}
