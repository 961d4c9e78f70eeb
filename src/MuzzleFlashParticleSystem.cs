/*
 * Caches the attached ParticleSystem on Awake; each Flash call emits ten particles at once.
 */
using UnityEngine;

public class MuzzleFlashParticleSystem : MonoBehaviour
{
  void Awake() {
    _particleSystem = GetComponent<ParticleSystem>();
  }

  private ParticleSystem _particleSystem;
  public void Flash()
  { _particleSystem.Emit (10); }
}
