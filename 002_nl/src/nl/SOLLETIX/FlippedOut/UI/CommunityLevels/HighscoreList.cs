/*
 * Declares an empty internal class named HighscoreList with no members or behaviour.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace nl.SOLLETIX.FlippedOut.UI.CommunityLevels
{
    class HighscoreList
    {

    }
}
