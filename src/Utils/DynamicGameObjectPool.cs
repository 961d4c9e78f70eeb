/*
 * Pools copies of one prefab, reusing inactive instances and growing when none is free. The
 * constructor pre-creates initSize disabled copies. GetGameObject activates and returns the first
 * inactive, non-destroyed entry, or else instantiates and appends a new one. DisableAllGameObjects
 * returns every instance to the pool at once. DestroyAllGameObjects destroys the instances but
 * leaves their entries in the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public class DynamicGameObjectPool
    {
        private readonly List<GameObject> _gameObjectPool;
        private readonly GameObject _gameObject;

        public DynamicGameObjectPool(int initSize, GameObject gameObject)
        {
            _gameObjectPool = new List<GameObject>();
            _gameObject = gameObject;

            for (var i = 0; i < initSize; i++)
            {
                var instance = Object.Instantiate(_gameObject);
                _gameObjectPool.Add(instance);
                instance.SetActive(false);
            }
        }

        public GameObject GetGameObject()
        {
            foreach (var obj in _gameObjectPool)
            {
                if (obj && !obj.activeSelf)
                {
                    obj.SetActive(true);
                    return obj;
                }
            }
            
            // A new copy keeps the prefab's own active state and is not set active here, so it is
            // live only if the prefab is.
            var instance = Object.Instantiate(_gameObject);
            _gameObjectPool.Add(instance);

            return instance;
        }

        /// <summary>
        /// Destroyed entries stay in the list, hence the Unity null checks here, in GetGameObject
        /// and in DestroyAllGameObjects.
        /// </summary>
        public void DisableAllGameObjects()
        {
            foreach (var obj in _gameObjectPool)
            {
                if (obj)
                    obj.SetActive(false);
            }
        }

        public void DestroyAllGameObjects()
        {
            foreach (var obj in _gameObjectPool)
            {
                if (obj)
                    Object.Destroy(obj);
            }
        }
    }
}
