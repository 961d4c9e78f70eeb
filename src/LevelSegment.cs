/*
 * Deactivates its own GameObject once the lifetime set by SetLifetime has passed.
 * InvalidateLifetimeForAll sets one static flag that pauses every segment's countdown. Enabling
 * any segment clears that flag.
 */
using UnityEngine;

public class LevelSegment : MonoBehaviour
{
    public float segmentLength;
    private float _lifetime, _acc;
    private static bool _invalidated;

    public float GetSegmentLength()
    {
        return segmentLength;
    }

    private void OnEnable()
    {
        _invalidated = false;
    }

    private void Update()
    {
        if ((_lifetime > 0) && !_invalidated)
        {
            _acc += Time.deltaTime;
            if (_acc > _lifetime)
            {
                gameObject.SetActive(false);
                _acc = 0.0f;
                // Resetting both values means a reactivated segment stays alive until SetLifetime
                // is called again.
                _lifetime = 0.0f;
            }
        }
    }

    public void SetLifetime(float lifetime)
    {
        _lifetime = lifetime;
    }

    public static void InvalidateLifetimeForAll()
    {
        _invalidated = true;
    }
}
