/*
 * An empty MonoBehaviour that Taser derives from.
 */
using UnityEngine;

namespace TABG
{
    public class PlayerEffect : MonoBehaviour
    {
    }
}
