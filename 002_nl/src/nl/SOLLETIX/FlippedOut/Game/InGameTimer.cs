/*
 * Copies the game controller's formatted time into this object's Text every frame; Start caches
 * the Text before the first Update reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.Utils.Behaviours;

namespace nl.SOLLETIX.FlippedOut.Game
{
    public class InGameTimer : MonoBehaviour
    {
        private Text timerText;

        private void Start()
        {
            timerText = GetComponent<Text>();
        }

        private void Update()
        {
            timerText.text = SingletonBehaviour<GameController>.Instance.TimeMinutesSecondsMilliseconds;
        }
    }
}
