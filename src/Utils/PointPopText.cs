/*
 * Shows a floating "$points" label that grows, rises and shrinks away, then hides itself. OnEnable
 * clears the text. Pop sets the text and position and starts the AnimatePop coroutine. The
 * coroutine ends by deactivating the object, which frees it for reuse by a pool that hands out
 * inactive objects.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Utils
{
    [RequireComponent(typeof(TextMeshPro))]
    public class PointPopText: MonoBehaviour
    {
        private TextMeshPro _textMesh;

        private void Awake()
        {
            _textMesh = GetComponent<TextMeshPro>();
        }

        private void OnEnable()
        {
            Initialize();
        }

        /// <summary>
        /// The object must already be active when Pop is called, because Unity will not start a
        /// coroutine on an inactive object.
        /// </summary>
        public void Pop(Vector3 position, int points)
        {
            _textMesh.text = "$" + points;
            _textMesh.transform.position = position;
            transform.localScale = Vector3.one;
            StartCoroutine(AnimatePop());
        }

        /// <summary>
        /// Runs four frame-rate-independent phases. The scale grows to 1.2 at 10 per second (about
        /// 0.12 s) and falls back to 1. The label then rises half a unit per second for half a
        /// second, about 0.25 units in all. Finally the scale drops from 1 to 0 in about 0.1 s.
        /// </summary>
        private IEnumerator AnimatePop()
        {
            var acc = 0f;
            while (acc < 1.2f)
            {
                acc += Time.deltaTime * 10;
                transform.localScale = Vector3.one * acc;
                yield return null;
            }

            // Snaps to exactly 1.2, because the last growth step can overshoot it.
            acc = 1.2f;
            while (acc > 1f)
            {
                acc -= Time.deltaTime * 10;
                transform.localScale = Vector3.one * acc;
                yield return null;
            }

            transform.localScale = Vector3.one * 1f;

            acc = 0;
            var position = transform.position;
            while (acc < 0.5f)
            {
                acc += Time.deltaTime;
                position.y += Time.deltaTime / 2;
                transform.position = position;
                yield return null;
            }

            acc = 1f;
            while (acc > 0)
            {
                acc -= Time.deltaTime * 10;
                transform.localScale = Vector3.one * acc;
                yield return null;
            }

            transform.localScale = Vector3.zero;
            gameObject.SetActive(false);
        }

        private void Initialize()
        {
            _textMesh.text = string.Empty;
        }
    }
}
