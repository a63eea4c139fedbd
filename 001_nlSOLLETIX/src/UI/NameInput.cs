/*
 * Shows one message object per state and enables the submit button only in state 0. Setting State
 * stores the value and refreshes the view right away.
 */
using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.UI
{
    public class NameInput : MonoBehaviour
    {
        [SerializeField]
        public InputField if_NameInput;

        [SerializeField]
        public Button btn_Submit;

        [SerializeField]
        private Transform[] tf_Messages;

        /// <summary>
        /// Starting at 0 does not call PopulateView, so the messages stay as placed in the scene
        /// until State is first set.
        /// </summary>
        private int _state = 0;

        [HideInInspector]
        /// <summary>
        /// 0 = Idle/NormalMessage
        /// 1 = Invalid name
        /// 2 = Success
        /// </summary>
        public int State {
            get { return _state; }
            set
            {
                this._state = value;
                PopulateView();
            }
        }

        private void PopulateView()
        {
            for (int i = 0; i < tf_Messages.Length; i++)
            {
                // With three messages and State 2, only the third stays active. A State outside
                // the array hides them all.
                tf_Messages[i].gameObject.SetActive(i.Equals(State));
            }

            //Show the submit button whenever it's in normal state.
            btn_Submit.interactable = State.Equals(0);
        }
    }
}
