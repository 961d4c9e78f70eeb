/*
 * Moves the camera in LateUpdate to keep a fixed offset from its follow target, so it follows
 * positions already updated this frame. Each axis can be locked, which keeps that coordinate where
 * it is.
 */
using UnityEngine;

public class MainCameraController : MonoBehaviour
{
    [SerializeField] private Vector3 _offset;
    private bool _lockX, _lockY, _lockZ;
    private Transform _followTarget;

    public void SetFollowTarget(Transform target)
    {
        _followTarget = target;
        // Snaps into place at once, so locked axes start from target plus offset.
        transform.position = _followTarget.position + _offset;
    }
    
    public void UnsetFollowTarget()
    {
        _followTarget = null;
    }

    public void SetLockPosition(bool x, bool y, bool z)
    {
        _lockX = x;
        _lockY = y;
        _lockZ = z;
    }

    private void LateUpdate()
    {
        if (_followTarget)
        {
            var newPosition = transform.position;
            if (!_lockX)
            {
                newPosition.x = _followTarget.position.x + _offset.x;
            }
            if (!_lockY)
            {
                newPosition.y = _followTarget.position.y + _offset.y;
            }
            if (!_lockZ)
            {
                newPosition.z = _followTarget.position.z + _offset.z;
            }
            transform.position = newPosition;
        }
    }
}
