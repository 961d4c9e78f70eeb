using UnityEngine;

namespace Utils
{
    public class PointPopTextManager: MonoBehaviour
    {
        public PointPopText textPrefab;
    
        /// <summary>
        /// Static so every manager shares one pool; only the first Awake creates it, using that
        /// manager's prefab.
        /// </summary>
        private static DynamicGameObjectPool _textPool;

        private void Awake()
        {
            if (_textPool == null)
            {
                _textPool = new DynamicGameObjectPool(10, textPrefab.gameObject);
            }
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
