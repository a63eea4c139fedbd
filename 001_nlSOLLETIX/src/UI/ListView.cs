using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.UI
{
    /// <summary>
    /// ListView component.
    /// </summary>
    public class ListView : MonoBehaviour
    {
        [SerializeField]
        private Transform tf_Content;

        /// <summary>
        /// Destroys all the current elements in the list.
        /// </summary>
        public void ClearView()
        {
            // Destroy is deferred to the end of the frame, so the old children stay under
            // tf_Content until then, including for a PopulateView call in the same frame.
            foreach (Transform tf_ListElement in tf_Content)
            {
                Destroy(tf_ListElement.gameObject);
            }
        }

        /// <summary>
        /// Adds the given elements to the view.
        /// </summary>
        /// <param name="elements">Elements.</param>
        public void PopulateView(GameObject[] elements)
        {
            foreach (GameObject go_element in elements)
            {
                // SetParent keeps each element's world position, rotation and scale, not its local
                // ones.
                go_element.transform.SetParent(tf_Content);
            }
        }
    }
}
