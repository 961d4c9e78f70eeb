using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Has no behaviour; adding the component does nothing.
    /// </summary>
    public class FollowTarget : MonoBehaviour
    {
    
    }
}
