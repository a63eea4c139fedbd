/*
 * Drives the level editor's screen. It builds the block palette and the background pickers,
 * switches tabs, modes and side panels, and passes each user action to the LevelEditor singleton
 * and the editor camera. Awake wires up the tab buttons. Start, which runs after it, fills the
 * palette from Block.Blocks, selects tab 0 and loads LevelEditor.CurrentLevel. The tab index is
 * shared state: it picks the palette page in content, the editor content type and the faded layer.
 * Undo and returning from a test both refresh the view by re-invoking the current tab's button.
 * Panel actions flip the blur, panel and grid states together on each call, so these states rely
 * on starting in step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Home;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.UI;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Managers;

namespace nl.SOLLETIX.FlippedOut.UI.LevelEditing
{
    /// <summary>
    /// Unity adds a StackElement when this component is added, so GetComponent&lt;StackElement&gt;
    /// in Start and OpenErrorPopup finds one.
    /// </summary>
    [RequireComponent(typeof(StackElement))]
    public class UILevelEditorMain : MonoBehaviour
    {
        #region Fields:

        #region Top bar

        [Header("Bottom scroll view")]

        [SerializeField] //Prefab of the buttons that are created
        private Button buttonPrefab;

        /// <summary>
        /// The scroll view shows one palette page at a time; PopulateView swaps its content to the
        /// page that matches the selected tab.
        /// </summary>
        [SerializeField]
        private ScrollRect scrollView;

        // The content for the scroll views
        [SerializeField] private RectTransform[] content;

        #region Left panel

        [Header("Panels references")]
        [SerializeField]
        private GameObject pn_Background;

        [SerializeField]
        private GameObject pn_warpSettings;

        #endregion

        #region Right panel

        [SerializeField]
        private GameObject rightView;

        #endregion

        #region Middle panel

        [SerializeField]
        private GameObject pn_popup_error;

        [Tooltip("The enter level name panel")]
        [SerializeField]
        private GameObject pn_enterLevelName;

        [Tooltip("The level editor main panel")]
        [SerializeField]
        private LevelEditorMain pn_levelEditorMain;

        [Tooltip("The level not uploaded panel")]
        [SerializeField]
        private StackElement LevelNotUploaded;

        #endregion

        [Header("Resize")]
        [SerializeField] private Slider sldr_GridWidth;

        [SerializeField] private Slider sldr_GridHeight;

        #endregion

        #region Other

        [Header("Other")]
        // Information for the stack
        [SerializeField] private StackElement main;

        [SerializeField] private StackElement thisStack;

        [Tooltip("The exit button")]
        [SerializeField] private Button btn_Exit;

        [Tooltip("The blur over the top of the safe area")]
        public GameObject img_Blur;

        // Background editor
        [SerializeField] private Image backgroundImage;

        [SerializeField] private Image midgroundImage;

        // Level warp settings
        // Current mode indicator sprites
        [SerializeField] private Sprite[] editorModeSprites;

        /// <summary>
        /// Shown as the active icon when SetCurrentActiveIcon gets a null renderer and no palette
        /// sprite is pending.
        /// </summary>
        [SerializeField] private Sprite spr_Removing;

        [SerializeField] private Image img_ActiveIcon;
        [SerializeField] private LevelEditorCameraController cameraEditor;
        /// <summary>
        /// Used as the button image for null entries in a background or midground list, so that
        /// option still gets a visible button.
        /// </summary>
        [SerializeField] private Sprite transparentMidgroundImage;

        /// <summary>
        /// Each clamp toggle is on when the level is not clamped on that axis, so both clamp
        /// properties invert isOn. Every place that syncs the toggles does the same. The limits
        /// toggle maps directly.
        /// </summary>
        public bool IsLevelClampX
        {
            get { return !IsClampXToggle.isOn; }
        }

        public bool IsLevelClampY
        {
            get { return !IsClampYToggle.isOn; }
        }

        public bool AreLevelLimitsDisplayed
        {
            get { return LevelLimitsToggle.isOn; }
        }

        [Header("Level Options")]
        [SerializeField] private Toggle IsClampXToggle;
        [SerializeField] private Toggle IsClampYToggle;
        [SerializeField] private Toggle LevelLimitsToggle;
        #endregion

        [Tooltip("The rect transforms of the images in the buttons")]
        [SerializeField] private RectTransform[] buttonSprites;

        /// <summary>
        /// Index of the selected tab. It also indexes content and ButtonSelection's buttons, and
        /// ReturnFromTesting and ActionUndoClick replay it.
        /// </summary>
        private int currentTab = 0;
        private ButtonSelection buttonSelection;
        /// <summary>
        /// Preview of the last palette block clicked. SetCurrentActiveIcon(SpriteRenderer) shows it
        /// once in preference to the renderer, then clears it.
        /// </summary>
        private Sprite lastSprite;
        [SerializeField] private GameObject backgroundSelectButton;
        #endregion

        /// <summary>
        /// Shorthand for the LevelEditor singleton; other methods reach the same instance directly
        /// through SingletonBehaviour.
        /// </summary>
        private LevelEditor editor
        {
            get { return SingletonBehaviour<LevelEditor>.Instance; }
        }

        /// <summary>
        /// Grid preference read from PlayerPrefs when a side panel opens. The value is kept for the
        /// matching close, so the grid is toggled on both.
        /// </summary>
        private bool showGrid = false;
        private bool saveClicked = false;

        #region Methodes
        #region MonoBehaviour methodes
        private void Awake()
        {
            // ButtonSelection must be on this object. Its Buttons are the tabs, and its State is
            // the selected tab that PopulateView reads.
            buttonSelection = GetComponent<ButtonSelection>();

            for (int i = 0; i < buttonSelection.Buttons.Length; i++)
            {
                // Each listener captures its own copy of i; the for-loop variable is shared, so
                // capturing it directly would give every closure the final value.
                int buttonIndex = i;

                buttonSelection.Buttons[i].onClick.AddListener(() =>
                {
                    string key = "";
                    switch (buttonIndex)
                    {
                        case 0:
                            key = "LAYOUT";
                            break;

                        case 1:
                            key = "CHALLENGE";
                            break;

                        case 2:
                            key = "MODIFY";
                            break;

                        case 3:
                            key = "DECORATE";
                            break;

                        case 4:
                            key = "LEVEL";
                            break;

                        default:
                            key = "LEVEL";
                            break;
                    }


                    // Selecting a tab always drops back to moving mode before the palette page is
                    // swapped.
                    currentTab = buttonIndex;
                    ActionSelectionTool(true);
                    buttonSelection.ChangeState(buttonIndex);
                    PopulateView();

                    // Fade to the correct layer
                    if (buttonIndex < Enum.GetNames(typeof(ContentType)).Length)
                    {
                        // Tabs past the last ContentType value get no content type. For example,
                        // with four ContentType names, tab 4 skips this call but still fades its
                        // layer below.
                        editor.SetContentType(buttonIndex);
                    }

                    editor.FadeToLayer(buttonIndex);
                });
            }
        }

        // Use this for initialization
        private void Start()
        {
            // thisStack is replaced with this object's StackElement, whatever value was
            // serialized.
            thisStack = GetComponent<StackElement>();
            // Tab 0 is selected before PopulateView runs, because PopulateView reads
            // ButtonSelection.State to choose the page.
            buttonSelection.ChangeState(0);

            //fill the content with the blocks
            PopulateView();


            foreach (string key in Block.Blocks.Keys)
            {
                //capture closure, check out lambdas for more information
                string keyCopy = key;
                // The block's content type is the index of the palette page its button goes to,
                // with -1 sent to page 3.
                var contentType = Block.Blocks[keyCopy].GetContentType();
                int arrayIndex = (int)contentType;

                //Walls/spikes are not set yet.
                arrayIndex = arrayIndex == -1 ? 3 : arrayIndex;

                // Blocks flagged as hidden get no button, and the loop continues with the rest.
                if (Block.Blocks[keyCopy].GetDontShowInEditor())
                {
                    continue;
                }

                var go = Instantiate(buttonPrefab, content[arrayIndex]);
                go.name = "btn_" + keyCopy;
                // Clicking a palette button stores its preview for the active icon and switches
                // the editor to adding that block.
                go.onClick.AddListener(() =>
                {
                    lastSprite = Block.Blocks[keyCopy].GetEditorPreview();
                    OnSelectAddObjectClick(Block.Blocks[keyCopy], Block.Blocks[keyCopy].GetContentType());
                });
                // The icon uses the prefab's SpriteRenderer, on the root or else in its children.
                // If none is found, the button keeps its prefab image.
                SpriteRenderer sr = Block.Blocks[keyCopy].GetPrefab().GetComponent<SpriteRenderer>();
                if (sr == null)
                {
                    sr = Block.Blocks[keyCopy].GetPrefab().GetComponentInChildren<SpriteRenderer>();
                }
                if (sr != null)
                {
                    Image icon = go.GetComponentInChildren<Image>();
                    icon.sprite = Block.Blocks[keyCopy].GetEditorPreview();

                    // The preview is tinted with the renderer colour. When the block has no
                    // preview, the renderer's own sprite is used.
                    icon.color = sr.color;

                    if (icon.sprite == null)
                    {
                        icon.sprite = sr.sprite;
                    }
                }
            }

            btn_Exit.onClick.AddListener(() =>
            {
                ExitClicked();
            });

            // This flips the blur's active state, so the result depends on how the blur starts in
            // the scene.
            ToggleBlur();

            //Fill the background sprites
            CreateBackgroundOptions(LevelLoader.Instance.spr_MidGrounds, 1);
            // CreateBackgroundOptions adds one to parentIndex, so backgrounds go under panel child
            // 1 and midgrounds under child 2.
            CreateBackgroundOptions(LevelLoader.Instance.spr_BackGrounds, 0);

            //Set the default mode
            SetCurrentActiveIcon(LevelEditor.EditorMode.MovingObject);

            //Make the components change on open
            thisStack.ActionPush();
            LevelNotUploaded.ActionPop();
            
            //Load the current level and start the editor
            SingletonBehaviour<LevelEditor>.Instance.LoadLevel(LevelEditor.CurrentLevel);
            // IsEditing is set only after the level is loaded; ReturnToHome clears it again.
            SingletonBehaviour<LevelEditor>.Instance.IsEditing = true;
        }

        private void Update()
        {
            //Back button
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // Every running tween is cancelled first, including any panel slide started by
                // ActionOpenBackgroundPanel.
                if (LeanTween.isTweening())
                {
                    LeanTween.cancelAll();
                }

                FindObjectOfType<AudioManager>().PlayOneShotButton();

                // When a GameUIController exists, the back action goes to it. Otherwise Escape
                // acts like the exit button: it saves if needed and returns home.
                if (SingletonBehaviour<GameUIController>.Instance)
                {
                    SingletonBehaviour<GameUIController>.Instance.ActionBack(false);
                }
                else
                {
                    ExitClicked();
                }
            }
        }
        #region swipe functionality
        /// <summary>
        /// Shows or hides the right panel on each call.
        /// </summary>
        public void ActionToggleRightView()
        {
            rightView.SetActive(!rightView.activeSelf);
        }
        #endregion
        #endregion

        /// <summary>
        /// Fade to the correct layer
        /// </summary>
        public void ReturnFromTesting()
        {
            // Re-invoking the current tab's listener restores moving mode, the palette page, the
            // content type and the faded layer after a test run.
            buttonSelection.Buttons[currentTab].onClick.Invoke();
            // Restores the camera state that ActionTestLevel saved with SaveSizeState before it
            // reset the camera to its maximum size.
            cameraEditor.SetLastZoom();
            cameraEditor.RestoreSizeState();
            SingletonBehaviour<LevelLoader>.Instance.GetParallax().InitialiseElements();
            SingletonBehaviour<LevelEditor>.Instance.ReCreateWaypointsGroups();
        }

        #region Button functionality
        public void ActionOpenBackgroundPanel()
        {
            // Ignored while the bars slide (the menu background's camera tweens all the while): the
            // slide below moves them by a fixed 400 units from their current position, so a second
            // click mid-slide would leave them offset.
            if (LeanTween.isTweening(transform.GetChild(0).gameObject) || LeanTween.isTweening(transform.GetChild(1).gameObject))
            {
                return;
            }

            // The blur flips together with the panel. SetCameraScrollable at the end reads the
            // blur state, so scrolling is off exactly while the blur shows.
            img_Blur.SetActive(!img_Blur.activeSelf);

            if (!pn_Background.activeSelf)
            {
                //Used for reopening the grid after theme changes.
                showGrid = PlayerPrefs.GetInt("editor_grid") == 0 ? false : true;
                AnalyticsManager.LogScreenChange("Editor Background Options", "Level_Editor");
                // Opening slides child 0 down and child 1 left by 400 units over 0.3 seconds.
                // Closing moves them back by the same amounts, so each open must be paired with a
                // close.
                LeanTween.move(transform.GetChild(0).gameObject, transform.GetChild(0).position + Vector3.down * 400, 0.3f).setEaseInSine();
                LeanTween.move(transform.GetChild(1).gameObject, transform.GetChild(1).position + Vector3.left * 400, 0.3f).setEaseInSine();
            }
            else
            {
                AnalyticsManager.LogScreenChange("Editor edit Level End Screen", "Level_Editor");
                LeanTween.move(transform.GetChild(0).gameObject, transform.GetChild(0).position + Vector3.up * 400, 0.3f).setEaseOutSine();
                LeanTween.move(transform.GetChild(1).gameObject, transform.GetChild(1).position + Vector3.right * 400, 0.3f).setEaseOutSine();
            }

            pn_Background.SetActive(!pn_Background.activeSelf);
            // showGrid keeps the value read when the panel opened. With the grid preference on,
            // the grid is toggled once on opening and again on closing.
            if (showGrid)
            {
                editor.ToggleGrid();
            }

            SetCameraScrollable(!img_Blur.activeSelf);
        }

        public void ActionOpenWarpSettingsPanel()
        {
            img_Blur.SetActive(!img_Blur.activeSelf);
            if (!pn_warpSettings.activeSelf)
            {
                showGrid = PlayerPrefs.GetInt("editor_grid") == 0 ? false : true;

                AnalyticsManager.LogScreenChange("Editor Level Options", "Level_Editor");

                // Opening copies the current grid size and level options into the controls.
                // Nothing is written back until ActionApplyLevelSetting runs.
                sldr_GridWidth.value = (float)SingletonBehaviour<LevelEditor>.Instance.Grid.Width;
                sldr_GridHeight.value = (float)SingletonBehaviour<LevelEditor>.Instance.Grid.Height;

                IsClampXToggle.isOn = !LevelEditor.CurrentLevel.IsClampX;
                IsClampYToggle.isOn = !LevelEditor.CurrentLevel.IsClampY;
                LevelLimitsToggle.isOn = LevelEditor.CurrentLevel.AreLevelLimitsDisplayed;
            }
            else
            {
                AnalyticsManager.LogScreenChange("Editor edit Level End Screen", "Level_Editor");
                // Closing marks level options as applied in the session and resets the panel's
                // scrollbar to 1 for the next opening.
                SingletonBehaviour<LevelTesting>.Instance.Session.levelOptionsApplied = true;
                Scrollbar scrollbar = pn_warpSettings.transform.GetComponentInChildren<Scrollbar>();
                if (scrollbar)
                {
                    scrollbar.value = 1;
                }
            }

            pn_warpSettings.SetActive(!pn_warpSettings.activeSelf);

            if (showGrid)
            {
                editor.ToggleGrid();
            }

            // Camera zoom is allowed only while the panel is hidden after the toggle.
            cameraEditor.SetZoom(!pn_warpSettings.activeSelf);
        }

        public void OnSelectAddObjectClick(Block selectedObjectKey, ContentType type)
        {
            // The block is handed over before the mode switch, because adding mode works from
            // editor.objectToAdd, as SetCurrentActiveIcon shows.
            editor.SetObjectToAdd(selectedObjectKey, type);
            editor.SetMode(LevelEditor.EditorMode.Adding);
        }

        public void ActionRotateObjectClick()
        {
            // Pressing rotate while rotating returns to moving; from any other mode it enters
            // rotating.
            editor.SetMode(editor.CurrentEditorMode.Equals(LevelEditor.EditorMode.Rotating)
                ? LevelEditor.EditorMode.MovingObject
                : LevelEditor.EditorMode.Rotating);
 
        }

        public void ActionGridToggleClick()
        {
            editor.ToggleGrid();
        }

        public void ActionUndoClick()
        {
            editor.UndoLastEdit();
            // After undoing, re-invoking the current tab refreshes the palette and forces moving
            // mode.
            buttonSelection.Buttons[currentTab].onClick.Invoke();
        }

        public void ActionRemoveClick()
        {
            // Works like rotate: removing toggles back to moving, and any other mode enters
            // removing.
            editor.SetMode(editor.CurrentEditorMode.Equals(LevelEditor.EditorMode.Removing) ? LevelEditor.EditorMode.MovingObject : LevelEditor.EditorMode.Removing);
        }


        public void ActionSelectionTool(bool force = false)
        {
            // Tab changes pass force to set moving mode outright instead of toggling.
            if (force)
            {
                editor.SetMode(LevelEditor.EditorMode.MovingObject);
            }
            else
            {
                // From any other mode, including rotating or removing, it switches to moving
                // (selection); from moving it goes back to adding.
                editor.SetMode(editor.CurrentEditorMode.Equals(LevelEditor.EditorMode.MovingObject)
                ? LevelEditor.EditorMode.Adding
                : LevelEditor.EditorMode.MovingObject);
            }
        }

        public void ActionTestLevel()
        {
            // The camera state is saved before the camera is reset to its maximum size;
            // ReturnFromTesting restores it.
            cameraEditor.SaveSizeState();
            cameraEditor.ResetToMax();
            cameraEditor.RedoBackgroundSize();
            AnalyticsManager.LogScreenChange("Editor Edit", "Level_Editor");
            // Testing starts only from the save callback, so it runs after the save completes. The
            // response is not inspected.
            SingletonBehaviour<LevelEditor>.Instance.SaveLevel(null, response =>
            {
                editor.TestLevel();
            });
        }

        public void ActionPlayLevel()
        {
        }

        public void ActionApplyLevelSetting()
        {
            // Slider values are truncated to whole numbers for the resize, while the camera reset
            // receives them as floats. The clamp toggles are inverted back into the level's clamp
            // flags.
            editor.ResizeLevel((int)sldr_GridWidth.value, (int)sldr_GridHeight.value);
            cameraEditor.ResetCameraPosition(sldr_GridWidth.value, sldr_GridHeight.value);
            LevelEditor.CurrentLevel.IsClampX = !IsClampXToggle.isOn;
            LevelEditor.CurrentLevel.IsClampY = !IsClampYToggle.isOn;
            LevelEditor.CurrentLevel.AreLevelLimitsDisplayed = LevelLimitsToggle.isOn;
        }

        public void ActionChangeBackground(int backgroundIndex, int parentIndex, bool userEvent)
        {
            editor.SetBackground(backgroundIndex, parentIndex);
            // When userEvent is false, the background still changes but the session is not marked.
            if (userEvent)
            {
                //If called by the user
                SingletonBehaviour<LevelTesting>.Instance.Session.backgroundChanged = true;
            }
        }

        public void SetCurrentActiveIcon(SpriteRenderer renderer)
        {
            // A sprite stored by a palette click takes priority over the renderer; with neither,
            // spr_Removing is shown. The colour changes only when a renderer is given, so
            // otherwise the previous tint stays.
            if (lastSprite)
            {
                img_ActiveIcon.sprite = lastSprite;
            }
            else
            {
                img_ActiveIcon.sprite = renderer != null ? renderer.sprite : spr_Removing;
                if (renderer != null)
                {
                    img_ActiveIcon.color = renderer.color;
                }
            }

            // Cleared so that a stored palette sprite is used for one call only.
            lastSprite = null;
        }

        public void SetCurrentActiveIcon(LevelEditor.EditorMode mode)
        {
            switch (mode)
            {
                // editorModeSprites is indexed as 0 for removing, 1 for rotating and 2 for moving.
                case LevelEditor.EditorMode.Removing:
                    img_ActiveIcon.sprite = editorModeSprites[0];
                    break;

                case LevelEditor.EditorMode.Rotating:
                    img_ActiveIcon.sprite = editorModeSprites[1];
                    break;

                case LevelEditor.EditorMode.Adding:
                    // With no block chosen, the icon is left as it was.
                    if (editor.objectToAdd == null)
                    {
                        return;
                    }

                    // Falls back from the preview to the prefab's SpriteRenderer, then to one in
                    // its children. The sprite can still end up null.
                    Sprite s = editor.objectToAdd.GetEditorPreview();
                    if (s == null)
                    {
                        SpriteRenderer sr = editor.objectToAdd.GetPrefab().GetComponent<SpriteRenderer>();
                        s = sr ? sr.sprite : editor.objectToAdd.GetPrefab().GetComponentInChildren<SpriteRenderer>()?.sprite;
                    }

                    img_ActiveIcon.sprite = s;

                    break;

                case LevelEditor.EditorMode.MovingObject:
                    img_ActiveIcon.sprite = editorModeSprites[2];
                    break;
            }
        }

        /// <summary>
        /// Hard erase everything from scan when the scene unloads
        /// </summary>
        public void ActionExit()
        {
            // Turns the grid off, then destroys the grid object found by name.
            SingletonBehaviour<LevelEditor>.Instance.SetGrid(false);
            Destroy(GameObject.Find("Grid_Editor"));
        }

        /// <summary>
        /// Changes the stack elements to show the error popup, when the level closes
        /// </summary>
        public void OpenErrorPopup()
        {
            // This screen is popped before the error popup is pushed.
            GetComponent<StackElement>().ActionPop();
            pn_popup_error.GetComponent<StackElement>().ActionPush();
        }

        public void SetClampToggle(bool IsClampX, bool IsClampY)
        {
            // The toggles are set to the inverse of the clamp flags, matching IsLevelClampX and
            // IsLevelClampY.
            IsClampXToggle.isOn = !IsClampX;
            IsClampYToggle.isOn = !IsClampY;
        }

        public void SetLevelLimitsToggle(bool AreLevelLimitsDisplayed)
        {
            LevelLimitsToggle.isOn = AreLevelLimitsDisplayed;
        }

        public void ReturnToHome()
        {
            // Loads Home and sets it to open in the saved menu state. It then clears IsEditing and
            // hides objects through the child DisableObjects.
            SingletonBehaviour<SceneLoader>.Instance.LoadScene("Home");
            HomeUI.menuStateToLoad = HomeUI.MenuState.SAVED;
            SingletonBehaviour<LevelEditor>.Instance.IsEditing = false;
            GetComponentInChildren<DisableObjects>().HideObjects();
        }

        /// <summary>
        /// Actions after clicking the not save button.
        /// </summary>
        public void NotSaveClicked()
        {
            // Returns home only when LevelEditor.clickedExit is set; otherwise the editor stays
            // open.
            if (SingletonBehaviour<LevelEditor>.Instance.clickedExit)
            {
                ReturnToHome();
            }
        }

        public void HideBlur()
        {
            editor.ToggleGridOff();
            SetCameraScrollable(true);
            // ToggleBlur flips the blur state, so it is called only while the blur shows, which
            // ensures the blur ends hidden.
            if (img_Blur.activeSelf)
            {
                ToggleBlur();
            }
            AnalyticsManager.LogScreenChange("Editor Edit", "Level_Editor");
        }

        public void SetCameraScrollable(bool value)
        {
            cameraEditor.SetZoom(value);
        }

        public void SaveClicked()
        {
            saveClicked = true;
            // Turns the grid off, unlike ActionGridToggleClick, which flips it.
            editor.ToggleGridOff();
        }
        #endregion

        #region private methodes

        public void ToggleBlur()
        {
            img_Blur.SetActive(!img_Blur.activeSelf);
            // The blur material's _Size is set to 2.2 on every call, whether the blur was just
            // shown or hidden.
            img_Blur.GetComponent<Image>().material.SetFloat("_Size", 2.2f);

        }

        private void PopulateView()
        {
            GameObject tmpContentSwap = null;
            // When the tab changes, the scroll view is copied before the pages are switched, so
            // the copy still shows the old page for the transition.
            if (scrollView.content != content[buttonSelection.State])
            {
                tmpContentSwap = Instantiate(scrollView.gameObject);
                tmpContentSwap.transform.SetParent(scrollView.transform.parent, false);
                tmpContentSwap.transform.localScale = scrollView.transform.localScale;
            }

            // Loops over the tab buttons, so content needs at least as many pages as there are
            // tabs. Only the selected page stays active.
            for (int i = 0; i < buttonSelection.Buttons.Length; i++)
            {
                content[i].gameObject.SetActive(i.Equals(buttonSelection.State));
            }

            if (tmpContentSwap)
            {
                // Animates the copy against the real scroll view to move and fade from the old
                // page to the new one.
                CustomAnimations.MovingFadeTransition(tmpContentSwap.GetComponent<RectTransform>(), scrollView.GetComponent<RectTransform>());
            }

            scrollView.content = content[buttonSelection.State];

            // Tab 4 also forces moving mode here.
            if (buttonSelection.State == 4)
            {
                editor.SetMode(LevelEditor.EditorMode.MovingObject);
            }
        }

        private void CreateBackgroundOptions(System.Collections.Generic.List<Sprite> options, int parentIndex)
        {
            //Set the selected index to the current background.

            int selectedIndex = 0;
            LevelHolder lvl = FindObjectOfType<LevelHolder>();
            if (lvl != null && lvl.Level != null)
            {
                // Highlights the level's saved background or midground; without a held level,
                // option 0 is highlighted.
                selectedIndex = (parentIndex == 0 ) ? lvl.Level.Background : lvl.Level.Midground;
            }
            // A grey with partial alpha marks the selected option. For example, with five options
            // and a saved index of 2, button 2 starts grey and the rest start white.
            Color selectedColor = new Color32(181, 181, 181, 100);
            Button[] buttons = new Button[options.Count];
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                // Buttons go under pn_Background's child parentIndex + 1, then that child's first
                // child and its first child: backgrounds under child 1, midgrounds under child 2.
                GameObject go = Instantiate(backgroundSelectButton, pn_Background.transform.GetChild(parentIndex+1).GetChild(0).GetChild(0));
                Image buttonImage = go.GetComponent<Image>();
                Button button = go.GetComponent<Button>();

                buttonImage.sprite = options[i] != null ? options[i] : transparentMidgroundImage;
                buttonImage.color = (i == selectedIndex) ? selectedColor: Color.white;

                // Every button is stored before any click can fire, so each listener can reset the
                // whole row through the shared array.
                buttons[i] = button;

                button.onClick.AddListener(() =>
                {
                    // A click applies the option as a user change, turns every option white and
                    // greys only the clicked one.
                    ActionChangeBackground(index, parentIndex, true);
                    for (int j = 0; j < options.Count; j++)
                    {
                        buttons[j].GetComponent<Image>().color = Color.white;
                        buttonImage.color = selectedColor;
                    }
                });
            }
        }

        private void ExitClicked()
        {
            //Save the level if it was not saved already
            if (!LevelEditor.SavedLevel)
            {
                // Saving without a callback lets the return home go ahead at once.
                SingletonBehaviour<LevelEditor>.Instance.SaveLevel(null, null);
            }

            AnalyticsManager.LogScreenChange("Create Level", "Home");
            ReturnToHome();

            // The editor session is concluded after the return home has been started.
            SingletonBehaviour<LevelTesting>.Instance.Session.ConcludeLevelEditorSession();
        }
        #endregion
        #endregion
    }
}
