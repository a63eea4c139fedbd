/*
 * Exposes a prefab assigned in the Inspector through a read-only property.
 */
using UnityEngine;
using nl.SOLLETIX.FlippedOut.General;

public class PlayerPlaceholder : MonoBehaviour
{
    [SerializeField]
    GameObject m_playerPrefab;
    public GameObject playerPrefab { get { return m_playerPrefab; } }
}
