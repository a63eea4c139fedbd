/*
 * Writes one log, one warning and one error message to the Unity console on Start.
 */
using UnityEngine;

public class MainMock : MonoBehaviour
{
    void Start()
    {
        Debug.Log("LOG TEST");
        Debug.LogWarning("WARNING TEST");
        Debug.LogError("ERROR TEST");
    }
}
