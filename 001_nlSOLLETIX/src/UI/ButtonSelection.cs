/*
 * Colors a fixed set of buttons so that at most one shows as active and the rest as inactive.
 * ChangeState stores the chosen index in State and recolors each button's Image and child Text
 * with the colors set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.UI
{
    public class ButtonSelection : MonoBehaviour
    {
        [SerializeField]
        private Button[] buttons;

        [SerializeField]
        private Color btnActiveColor = new Color32(49, 38, 66, 255);

        [SerializeField]
        private Color btnInactiveColor = Color.white;

        [SerializeField]
        private Color txtActiveColor = new Color32(103, 213, 240, 255);

        [SerializeField]
        private Color txtInactiveColor = Color.black;

        /// <summary>
        /// Returns the serialized array itself, so callers can change its elements.
        /// </summary>
        public Button[] Buttons {
            get { return buttons; }
        }

        public int State { get; private set; }

        /// <summary>
        /// An index outside 0 to buttons.Length - 1, such as -1, matches no button, so every button
        /// gets the inactive colors while State still holds that index. Each button needs an Image
        /// and a Text on itself or a child, or this call throws a null reference.
        /// </summary>
        public void ChangeState(int active)
        {
            this.State = active;

            for (int i = 0; i < buttons.Length; i++)
            {
                Image img_background = buttons[i].GetComponent<Image>();
                Text txt_title = buttons[i].GetComponentInChildren<Text>();

                //Active
                if (i.Equals(active))
                {
                    img_background.color = btnActiveColor;
                    txt_title.color = txtActiveColor;
                }
                //Inactive
                else
                {
                    img_background.color = btnInactiveColor;
                    txt_title.color = txtInactiveColor;
                }
            }
        }
    }
}
