/*
 * Base for scroll list items, each of which receives one data item of type T plus optional actions
 * through Setup.
 */
using UnityEngine;

namespace nl.SOLLETIX.PooledScrollRect
{
    public abstract class PooledScrollRectElement<T> : MonoBehaviour
    {
        /// <summary>
        /// Called once by the PooledScrollRect. Put your setup code here.
        /// </summary>
        public abstract void Setup(T data, object[] actions);
    }
}
