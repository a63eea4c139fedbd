/*
 * HUDNode subclass whose toggle also sets the screen orientation: on gives Portrait, off gives
 * LandscapeLeft.
 */
using UnityEngine;

namespace Garmerel.Log.Node
{
    public class OrientationNode : HUDNode
    {
        public override void OnToggle(bool isOn)
        {
            base.OnToggle(isOn);
            Screen.orientation = isOn ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
        }
    }
}
