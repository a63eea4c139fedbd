/*
 * Slides the level-name panel up while the input field on this same object has focus, and back
 * down when focus leaves. The moves use LeanTween tweens that ignore time scale, so they still
 * play when the game is paused. Update polls the field's focus every frame. Two flags make each
 * move fire once per focus change instead of once per frame.
 */
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using nl.SOLLETIX.Utils.Behaviours;
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace nl.SOLLETIX.FlippedOut.UI.LevelEditing
{
    [RequireComponent(typeof(InputField))]
    public class AnimateSavePanel : MonoBehaviour
    {
        #region Variables
        [Tooltip("The enter level name panel container")]
        [SerializeField]
        private GameObject enterLevelNamePanel = default;

        private InputField inputField = default;
        private bool isFocusing = default;
        private bool isMovedUp = default;
        /// <summary>
        /// This is the position the up move aims for, and the down move subtracts ySpeed from it.
        /// For example, a panel at y=300 with ySpeed 200 goes to 500 and then back to 300.
        /// </summary>
        private Vector3 movedUpTarget = default;

        //animateSpeed
        [SerializeField]
        private float ySpeed = 200.0f;

        #endregion

        #region Methods
        /// <summary>
        /// inputField is only assigned here, so HandleFocusing depends on Unity calling Start
        /// before the first Update.
        /// </summary>
        private void Start()
        {
            //Get component
            inputField = GetComponent<InputField>();
        }

        private void Update()
        {
            HandleFocusing();
        }

        /// <summary>
        /// If focussed on the input field
        /// </summary>
        private void HandleFocusing()
        {
            //If user start typing
            if (inputField.isFocused)
            {
                if (!isFocusing)
                {
                    Vector3 target = enterLevelNamePanel.transform.position;
                    // ySpeed is a one-time offset, not a rate: the tween always covers the full
                    // distance in 0.25 seconds.
                    target.y += ySpeed;
                    movedUpTarget = target;
                    LeanTween.move(enterLevelNamePanel, target, 0.25f)
                        .setEase(LeanTweenType.easeOutBack)
                        .setIgnoreTimeScale(true);
                    isFocusing = true;
                    isMovedUp = true;
                }
            }
            else
            {
                // Moves back down only if it was moved up, so the panel returns to where it
                // started and never drifts lower, even when the upward tween is still running.
                if (isMovedUp)
                {
                    Vector3 target = movedUpTarget;
                    target.y -= ySpeed;
                    LeanTween.move(enterLevelNamePanel, target, 0.25f)
                        .setEase(LeanTweenType.easeOutBack)
                        .setIgnoreTimeScale(true);
                    // Clearing isFocusing lets the next time the field gains focus start a fresh
                    // up move.
                    isFocusing = false;
                    isMovedUp = false;
                }
            }
        }

        #endregion
    }
}
