/*
 * While this component is enabled, every listed object is deactivated; disabling it reactivates
 * them all, whether or not they were active before.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MaskWhenActive : MonoBehaviour 
{
    [SerializeField] private List<GameObject> ObjectsToDisable;

    private void OnEnable()
    {
        foreach(GameObject o in ObjectsToDisable)
        {
            o.SetActive(false);
        }
    }

    private void OnDisable()
    {
        foreach (GameObject o in ObjectsToDisable)
        {
            o.SetActive(true);
        }
    }
}
