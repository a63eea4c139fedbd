/*
 * HUDNode subclass whose toggle override just defers to the base class.
 */
namespace Garmerel.Log.Node
{
    public class FpsNode : HUDNode
    {
        public override void OnToggle(bool isOn)
        {
            base.OnToggle(isOn);
        }
    }
}
