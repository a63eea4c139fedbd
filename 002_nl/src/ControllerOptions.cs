/*
 * Lets the player drag four on-screen control buttons into new spots and keeps the layout in
 * PlayerPrefs. It also stores whether the swap button is used. Start places the buttons from saved
 * values, or from built-in defaults when nothing is saved, and links the swap toggle to its stored
 * setting. While a button is dragged, Drag moves it to the pointer. MoveButtons then pushes any
 * overlapping buttons apart through CheckForOverlap, and Drag clamps every button inside the
 * screen. Save writes the current positions back, and Restore resets both the stored values and
 * the shown layout to the defaults.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerOptions : MonoBehaviour
{
    [SerializeField] private RectTransform Left;
    [SerializeField] private RectTransform Right;
    [SerializeField] private RectTransform Jump;
    [SerializeField] private RectTransform Flip;
    /// <summary>
    /// Filled at the end of Start in the order Left, Right, Jump, Flip, so Drag and MoveButtons
    /// index buttons 0 to 3 by that order and must not run before Start.
    /// </summary>
    private RectTransform[] buttons;
    [SerializeField] private Toggle swapButtonToggle;
    [SerializeField] private Slider sfxAudioSlider;
    /// <summary>
    /// Each position is stored as two PlayerPrefs floats, an X key and a Y key. A key that was
    /// never written reads as 0, so an unsaved position comes back as (0, 0).
    /// </summary>
    public static Vector2 LeftButtonPos
    {
        get
        {
            return new Vector2(PlayerPrefs.GetFloat("LeftButtonPosX"), PlayerPrefs.GetFloat("LeftButtonPosY"));
        }
        private set
        {
            PlayerPrefs.SetFloat("LeftButtonPosX", value.x);
            PlayerPrefs.SetFloat("LeftButtonPosY", value.y);
        }
    }
    public static Vector2 RightButtonPos
    {
        get
        {
            return new Vector2(PlayerPrefs.GetFloat("RightButtonPosX"), PlayerPrefs.GetFloat("RightButtonPosY"));
        }
        private set
        {
            PlayerPrefs.SetFloat("RightButtonPosX", value.x);
            PlayerPrefs.SetFloat("RightButtonPosY", value.y);
        }
    }
    public static Vector2 JumpButtonPos
    {
        get
        {
            return new Vector2(PlayerPrefs.GetFloat("JumpButtonPosX"), PlayerPrefs.GetFloat("JumpButtonPosY"));
        }
        private set
        {
            PlayerPrefs.SetFloat("JumpButtonPosX", value.x);
            PlayerPrefs.SetFloat("JumpButtonPosY", value.y);
        }
    }
    public static Vector2 FlipButtonPos
    {
        get
        {
            return new Vector2(PlayerPrefs.GetFloat("FlipButtonPosX"), PlayerPrefs.GetFloat("FlipButtonPosY"));
        }
        private set
        {
            PlayerPrefs.SetFloat("FlipButtonPosX", value.x);
            PlayerPrefs.SetFloat("FlipButtonPosY", value.y);
        }
    }
    /// <summary>
    /// Stored as an int, 1 for true and 0 for false. A missing key reads as 0, which gives false.
    /// </summary>
    public static bool UseSwapButton
    {
        get
        {
            return PlayerPrefs.GetInt("UseSwapButton") == 1;
        }
        private set
        {
            PlayerPrefs.SetInt("UseSwapButton", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Default local positions written by RestoreDefault: both movement buttons in the bottom row,
    /// and jump placed above flip on the opposite side.
    /// </summary>
    private static readonly Vector2 DefaultLeftButtonPos = new Vector2(-910f, -360f);
    private static readonly Vector2 DefaultRightButtonPos = new Vector2(-670f, -360f);
    private static readonly Vector2 DefaultJumpButtonPos = new Vector2(910f, -120f);
    private static readonly Vector2 DefaultFlipButtonPos = new Vector2(910f, -360f);

    /// <summary>
    /// Half the button size in canvas units. Drag multiplies it by the canvas scale to turn it into
    /// screen pixels for the edge clamping.
    /// </summary>
    private const float halfHeight = 100f;
    private const float halfWidth = 100f;

    /// <summary>
    /// The toggle listener is added only after PlaceButtons has set isOn, so this first assignment
    /// does not write back through ChangeButtonScheme.
    /// </summary>
    private void Start()
    {
        if (IsSavedSettings())
        {
            PlaceButtons();
        }
        else
        {
            RestoreDefault();
            PlaceButtons();
        }
        swapButtonToggle.onValueChanged.AddListener(a => ChangeButtonScheme());
        this.buttons = new RectTransform[4] { Left, Right, Jump, Flip };
    }

    /// <summary>
    /// Only the flip X key is checked. RestoreDefault and Save always write all four positions
    /// together, so this one key stands for the whole saved layout.
    /// </summary>
    public static bool IsSavedSettings()
    {
        return PlayerPrefs.HasKey("FlipButtonPosX");
    }

    public static void RestoreDefault()
    {
        LeftButtonPos = DefaultLeftButtonPos;
        RightButtonPos = DefaultRightButtonPos;
        JumpButtonPos = DefaultJumpButtonPos;
        FlipButtonPos = DefaultFlipButtonPos;
        UseSwapButton = true;
    }

    /// <summary>
    /// The swap toggle is already saved by its listener when it changes, so only the positions are
    /// written here. The z part of each localPosition is dropped.
    /// </summary>
    public void Save()
    {
        LeftButtonPos = Left.localPosition;
        RightButtonPos = Right.localPosition;
        JumpButtonPos = Jump.localPosition;
        FlipButtonPos = Flip.localPosition;
    }

    /// <summary>
    /// This also resets the sfx slider to 0.5. Setting isOn inside PlaceButtons now fires the
    /// listener, which stores the same value RestoreDefault just wrote.
    /// </summary>
    public void Restore()
    {
        RestoreDefault();
        sfxAudioSlider.value = 0.5f;
        PlaceButtons();
    }

    public void PlaceButtons()
    {
        Left.localPosition = LeftButtonPos;
        Right.localPosition = RightButtonPos;
        Jump.localPosition = JumpButtonPos;
        Flip.localPosition = FlipButtonPos;
        swapButtonToggle.isOn = UseSwapButton;
    }

    //This function controls the dragging of the controller butons once the user starts dragging one of the controller buttons
    public void Drag(int type)
    {
        Vector3 mousePos;
        //if true, use mouse input
        if (Application.isEditor)
        {
            mousePos = Input.mousePosition;
        }
        //if false, use touch input
        else
        {
            // Only the first touch is followed. A second finger has no effect on the drag.
            mousePos = Input.GetTouch(0).position;
        }
        switch (type)
        {
            case 0: buttons[0].position = mousePos;
                break;
            case 1: buttons[1].position = mousePos;
                break;
            case 2: buttons[2].position = mousePos;
                break;
            case 3: buttons[3].position = mousePos;
                break;
        }
        // Every button other than the dragged one is pushed clear of it, and each push can chain
        // on to the remaining buttons inside MoveButtons.
        for (int i = 0; i < 4; i++)
        {
            if (i != type)
            {
                MoveButtons(type, i);
            }
        }      
        // For example, with a scale of 1 on a 1920 by 1080 screen, y is held within 100 to 980 and
        // x within 100 to 1820. A button dropped at y 1050 ends up at y 980.
        float scale = GetComponentInParent<Canvas>().transform.localScale.x;
        for (int i = 0; i < 4; i++)
        {
            Vector3 position = buttons[i].position;
            //if the button is outside of the top of the screen, set it accordingly
            if (position.y >= Screen.height - halfHeight * scale)
            {
                position.y = Screen.height - halfHeight * scale;
            }
            //if the button is outside of the bottom of the screen, set it accordingly
            else if (position.y <= halfHeight * scale)
            {
                position.y = halfHeight * scale;
            }
            //if it's outside of the right side of the screen, set it accordingly
            if (position.x >= Screen.width - halfWidth * scale)
            {
                position.x = Screen.width - halfWidth * scale;
            }
            //if it's outside of the left side of the screen, set it accordingly
            else if (position.x <= halfWidth * scale)
            {
                position.x = halfWidth * scale;
            }
            this.buttons[i].position = position;
        }
    }

    public void ChangeButtonScheme()
    {
        UseSwapButton = swapButtonToggle.isOn;
    }

    /// <summary>
    /// This is a square, inclusive test on x and y only, with a half size of 130 times the canvas
    /// scale. At scale 1, buttons at x 0 and x 100 with equal y overlap, because 100 is no more
    /// than 130.
    /// </summary>
    public bool CheckForOverlap(Vector3 position1, Vector3 position2)
    {
        float scale = GetComponentInParent<Canvas>().transform.localScale.x;
        float range = scale * 130;
        if (position1.x >= position2.x - range && position1.x <= position2.x + range &&
            position1.y <= position2.y + range && position1.y >= position2.y - range)
        {
            return true;
        }
        return false;
    }

    //This function positions the controller buttons based on their current position and the position of the dragged button in order to keep them seperate
    public void MoveButtons(int button1, int button2)
    {
        bool overlap = false;
        // Pushes the two buttons one pixel apart each step along the line joining them until the
        // test fails; buttons on the same spot are pushed apart along x.
        while (CheckForOverlap(buttons[button1].position, buttons[button2].position))
        {
            Vector3 vectorBetween = buttons[button2].position - buttons[button1].position;
            Vector3 direction = vectorBetween.normalized;
            if (direction == Vector3.zero) direction = Vector3.right;
            buttons[button1].position -= direction;
            buttons[button2].position += direction;
            overlap = true;
        }
        // Once a pair has moved, button2 may now sit on one of the other buttons. The same
        // separation is therefore repeated from button2 against each remaining button.
        if (overlap)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i != button2 && i != button1)
                {
                    MoveButtons(button2, i);
                }
            }
        }
    }
}
