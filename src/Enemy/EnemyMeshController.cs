/*
 * Changes the enemy's renderer color to show its state. Each survived hit flashes red for 0.05 s.
 * A blink between black and the base color runs before an exploding enemy blows up. On the killing
 * hit the animator is reset, the color restored and the GameObject deactivated. Everything is
 * driven by the EnemyController's damage event, plus StartFlashWhite, which is called by the
 * exploding behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Enemy
{
    [RequireComponent(typeof(EnemyController))]
    public class EnemyMeshController : MonoBehaviour
    {
        public Renderer Renderer;

        private EnemyController _enemy;
        private readonly Color _damageColor = Color.red;
        private Color _baseColor;

        private bool _dead;

        private float _flashDuration = 0.05f;

        private void Awake()
        {
            _enemy = GetComponent<EnemyController>();
            // Reading Renderer.material gives this renderer its own material instance, so color
            // changes affect only this enemy.
            _baseColor = Renderer.material.color;
        }

        private void OnEnable()
        {
            Initialize();
            _enemy.OnDamage += EnemyDamaged;
        }

        private void OnDisable()
        {
            _enemy.OnDamage -= EnemyDamaged;
        }

        private void Initialize()
        {
            // Restores the base color and clears _dead on each enable, so a reused enemy starts
            // unmarked.
            Renderer.material.color = _baseColor;
            _dead = false;
        }

        private void EnemyDamaged(Vector3 position, float amount)
        {
            // After the killing hit has disabled the enemy, any later damage events are ignored.
            if (_dead)
            {
                return;
            }

            // The killing hit is recognised here because OnDamage runs after health has already
            // dropped to 0.01 or below.
            if (_enemy.IsDead())
            {
                Kill();
                _dead = true;
            }
            else
            {
                Flash();
            }
        }

        private void Flash()
        {
            StartCoroutine(FlashRoutine(_flashDuration));
        }

        private void Update()
        {
            if (_dead)
            {
                Renderer.material.color = _damageColor;
            }
        }

        private IEnumerator FlashRoutine(float duration)
        {
            var flashing = true;
            // The loop body runs once: red, a wait of _flashDuration, then the base color.
            while (flashing)
            {
                Renderer.material.color = _damageColor;
                yield return new WaitForSeconds(duration);
                Renderer.material.color = _baseColor;
                flashing = false;
            }
        }

        private void Kill()
        {
            Disable();
        }

        public void StartFlashWhite()
        {
            StartCoroutine(WhiteFlashRoutine());
        }

        private IEnumerator WhiteFlashRoutine()
        {
            var acc = 0f;
            // The flag tracks whether black is currently showing, so the color is written only
            // when a window changes.
            bool isWhite = false;

            // Over half a second the color alternates every 0.1 s: black, base, black, base,
            // black. The loop stops early if the enemy dies, and the base color is restored at the
            // end.
            while (!_enemy.IsDead() && acc < .5)
            {
                acc += Time.deltaTime;

                if (acc > 0.4f)
                {
                    if (!isWhite)
                    {
                        Renderer.material.color = Color.black;
                        isWhite = true;
                    }
                }
                else if (acc > 0.3f)
                {
                    if (isWhite)
                    {
                        Renderer.material.color = _baseColor;
                        isWhite = false;
                    }
                }
                else if (acc > 0.2f)
                {
                    if (!isWhite)
                    {
                        Renderer.material.color = Color.black;
                        isWhite = true;
                    }
                }
                else if (acc > 0.1f)
                {
                    if (isWhite)
                    {
                        Renderer.material.color = _baseColor;
                        isWhite = false;
                    }
                }
                else
                {
                    if (!isWhite)
                    {
                        Renderer.material.color = Color.black;
                        isWhite = true;
                    }

                    yield return null;
                }

                yield return null;
            }

            Renderer.material.color = _baseColor;
        }

        private void Disable()
        {
            // The animator is reset and the color restored before deactivation, so the enemy is
            // clean when it is enabled again.
            transform.GetComponent<EnemyAnimatorController>().ResetAnimations();
            Renderer.material.color = _baseColor;
            gameObject.SetActive(false);
        }
    }
}
