/*
 * Exposes an inspector-set logging level to other code as read-only.
 */
using UnityEngine;
using nl.SOLLETIX.Utils.Enums;

public class Debugger : MonoBehaviour
{
    [SerializeField] private LoggingLevel loggingLevel;

    public LoggingLevel LoggingLevel { get => loggingLevel; }

}
