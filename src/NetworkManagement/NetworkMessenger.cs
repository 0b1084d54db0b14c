/*
 * Abstract MonoBehaviour base with no members, for Unity component subclasses.
 */
using UnityEngine;

namespace NetworkManagement
{
    public abstract class NetworkMessenger : MonoBehaviour
    {
        protected NetworkMessenger()
        {
        }
    }
}
