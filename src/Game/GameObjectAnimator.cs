/*
 * Keeps the first instance that wakes as a static singleton. Other code starts coroutines on it
 * that grow a GameObject's uniform scale from zero to a target size at a given rate per second.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
    public class GameObjectAnimator : MonoBehaviour
    {
        private static GameObjectAnimator _gameObjectAnimatorInstance;

        private void Awake()
        {
            // Later instances do not replace the first one.
            if (!_gameObjectAnimatorInstance)
            {
                _gameObjectAnimatorInstance = this;
            }
        }

        public static GameObjectAnimator GetInstance()
        {
            return _gameObjectAnimatorInstance;
        }

        public void StartScaleGameObjectIn(GameObject go, float scale, float speed)
        {
            StartCoroutine(ScaleGameObjectIn(go, scale, speed));
        }

        private static IEnumerator ScaleGameObjectIn(GameObject gameObject, float scale, float speed)
        {
            var currentScale = 0.0f;

            while (currentScale < scale)
            {
                // Example: with speed 2 and scale 1 at 60 fps, each frame adds about 0.033, so the
                // object reaches full size in about half a second.
                currentScale += Time.deltaTime * speed;
                gameObject.transform.localScale = Vector3.one * currentScale;
                yield return null;
            }
            
            // Snaps to the exact target, because the last step usually overshoots it.
            gameObject.transform.localScale = Vector3.one * scale;
        }
    }
}
