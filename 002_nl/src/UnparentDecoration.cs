/*
 * Once Unparent is set, moves the object out of a "Container for:" parent on the next frame, then
 * removes this component so the move happens only once.
 */
using UnityEngine;

public class UnparentDecoration : MonoBehaviour
{
    public bool Unparent;

    private void Update()
    {
        if(Unparent)
        {
            if (this.transform.parent.name.StartsWith("Container for:"))
            {
                // A parent named exactly "Container for: (Clone)" sends the object up two levels
                // instead of one.
                if(this.transform.parent.name == "Container for: (Clone)")
                {
                    this.transform.SetParent(this.transform.parent.parent.parent);
                }
                else
                {
                    this.transform.SetParent(this.transform.parent.parent);
                }
            }
            Destroy(this.GetComponent<UnparentDecoration>());
        }       
    }
}
