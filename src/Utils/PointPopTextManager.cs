using UnityEngine;

namespace Utils
{
    public class PointPopTextManager: MonoBehaviour
    {
        public PointPopText textPrefab;
    
        /// <summary>
        /// Static so PopText needs no reference; each Awake builds it anew with that manager's
        /// prefab, so a reloaded scene does not pop the old scene's destroyed texts.
        /// </summary>
        private static DynamicGameObjectPool _textPool;

        private void Awake()
        {
            _textPool = new DynamicGameObjectPool(10, textPrefab.gameObject);
        }

        /// <summary>
        /// Silently does nothing until some manager has run Awake.
        /// </summary>
        public static void PopText(Vector3 position, int points)
        {
            if (_textPool == null)
                return;
        
            var obj = _textPool.GetGameObject().GetComponent<PointPopText>();
            obj.Pop(position, points);
        }
    }
}
