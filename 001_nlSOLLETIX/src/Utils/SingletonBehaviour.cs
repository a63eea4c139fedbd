using UnityEngine;

namespace nl.SOLLETIX.Utils.Behaviours
{
    /// <summary>
    /// A MonoBehaviour of which the scene holds one instance: Instance is set in Awake and cleared in
    /// OnDestroy when it is this object. It is never looked up lazily, so callers test it for null.
    /// </summary>
    public abstract class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        public static T Instance { get; protected set; }

        protected virtual void Awake()
        {
            Instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
