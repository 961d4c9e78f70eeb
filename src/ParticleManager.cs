/*
 * Provides static calls that play particle effects at a given position. The first ParticleManager
 * to wake creates the two reusable blood systems and stores the explosion prefab in static fields.
 * Later instances keep those. The two blood effects are moved and emitted only while blood is
 * enabled. The basic explosion spawns a new copy on every call, whatever the blood setting.
 */
using Game;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    [SerializeField] private ParticleSystem _smallBurstDirectionalPrefab;
    [SerializeField] private ParticleSystem _deathExplosionPrefab;
    public ParticleSystem basicExplosionPrefab;
    
    private static ParticleSystem _smallBurstDirectionalInstance;
    private static ParticleSystem _deathExplosionInstance;
    private static ParticleSystem _basicExplosionPrefab;
    private static bool _bloodEnabled = true;

    private void Awake()
    {
        if (!_smallBurstDirectionalInstance && _smallBurstDirectionalPrefab)
        {
            _smallBurstDirectionalInstance = Instantiate(_smallBurstDirectionalPrefab);
        }
        if (!_deathExplosionInstance && _deathExplosionPrefab)
        {
            _deathExplosionInstance = Instantiate(_deathExplosionPrefab);
        }
        if (!_basicExplosionPrefab && basicExplosionPrefab)
        {
            _basicExplosionPrefab = basicExplosionPrefab;
        }
    }

    private void OnEnable()
    {
        // The setting is stored as a float, and anything above 0.5 counts as on. After this first
        // read, changes arrive through SettingsController.
        _bloodEnabled = PersistentDataManager.GetSetting("BloodEnabled") > 0.5f;
        SettingsController.OnBloodEnabledChanged += BloodSettingChanged;
    }

    private void OnDisable()
    {
        SettingsController.OnBloodEnabledChanged -= BloodSettingChanged;
    }

    private void BloodSettingChanged(bool value)
    {
        _bloodEnabled = value;
    }

    public static void PlaySmallBurstDirectional(Vector3 position, float amount)
    {
        if (_smallBurstDirectionalInstance && _bloodEnabled)
        {
            var t = _smallBurstDirectionalInstance.transform;
            t.position = position;
            // The cast drops the fraction, so an amount of 3.9 emits 3 particles.
            _smallBurstDirectionalInstance.Emit((int)amount);
        }
    }

    public static void PlayDeathExplosion(Vector3 position, float scaledAmount)
    {
        if (_deathExplosionInstance && _bloodEnabled)
        {
            var t = _deathExplosionInstance.transform;
            t.position = position;
            
            // Example: a scaledAmount of 1.5 emits 45 particles, and 0.05 emits (int)1.5, which is
            // 1.
            _deathExplosionInstance.Emit((int)(30*scaledAmount));
        }
    }
    
    public static void PlayBasicExplosion(Vector3 position)
    {
        if (_basicExplosionPrefab)
        {
            // Each call creates a new object using the prefab's own rotation, and this class never
            // destroys it.
            Instantiate(_basicExplosionPrefab, position, _basicExplosionPrefab.transform.rotation);
        }
    }
}
