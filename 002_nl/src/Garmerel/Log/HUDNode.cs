using UnityEngine;

namespace Garmerel.Log
{
    /// <summary>
    /// Debug HUD entry that shows its widget while toggled on and dismisses it when toggled off.
    /// </summary>
    public class HUDNode : MonoBehaviour
    {
        [SerializeField]
        HUDWidget _widgetPrefab;

        HUDWidget _widget;

        /// <summary>
        /// On creates the widget from its prefab (it then survives scene loads); off destroys it,
        /// which dismisses it.
        /// </summary>
        public virtual void OnToggle(bool isOn)
        {
            if (isOn)
            {
                if (_widget == null)
                {
                    _widget = Instantiate(_widgetPrefab);
                    _widget.ParentNode = this;
                }
            }
            else if (_widget != null)
            {
                Destroy(_widget.gameObject);
                _widget = null;
            }
        }
    }
}
