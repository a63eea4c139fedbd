// The Level_Editor scene: the editor (LevelEditor, LevelTesting, block exceptions), its camera with
// the grid drawing, the parallax background and LevelLoader, the sounds, and the editor's UI
// (UILevelEditorMain: tabs, scroll views per ContentType, tool buttons, background and level
// settings panels, the error popup; LevelEditorMain with the level name panel).
using System;
using System.Linq;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.UI.LevelEditing;
using nl.SOLLETIX.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void LevelEditor() { LevelEditorScene.Create(); }

        /// <summary>
        /// Fills LevelTesting's Testing prefab with what test play needs, as the game scene has it: the
        /// GameController (with the level's background), the camera that follows the player, and the
        /// canvas with InfiniteCamera's view and GameUIController's controls and panels. The upload panel
        /// also has the level's name field (LevelRename) with its save button. The editor scene keeps its
        /// LevelLoader, parallax background and sounds for the test.
        /// </summary>
        internal static void EditorTesting(Transform testing)
        {
            using (Engine.Building())
            {
                var camera = Build.Camera("Player Camera");
                camera.gameObject.AddComponent<PlayerCameraController>();
                camera.transform.SetParent(testing, false);
                var background = Build.Object("Background", testing);
                background.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();

                var canvas = Build.Canvas("GameCanvas", testing);
                var levelView = Build.Object<RawImage>("img_Level", canvas.transform, true);
                InfiniteCameraObject(levelView).transform.SetParent(testing, false);

                var controller = Build.Object<GameController>("GameController", testing);
                Build.Set(controller, "tf_Background", background.transform);
                GameUI(canvas.transform, controller);

                var confirm = canvas.transform.Find("GameUI/pn_UploadConfirmation/pn_Confirm");
                var field = Build.InputField("if_UploadName", confirm);
                var rename = field.gameObject.AddComponent<LevelRename>();
                Build.Set(rename, "newLevelName", field);
                field.onValueChanged.AddListener(text => rename.CheckNameLength());
                LevelEditorScene.NameInput(field, Build.Button("btn_SaveName", confirm, rename.Save));
            }
        }
    }

    internal static class LevelEditorScene
    {
        public static void Create()
        {
            Build.Object<EventSystem>("EventSystem");
            var api = Build.Object<nl.SOLLETIX.FlippedOut.API.APIManager>("APIManager");
            Build.Set(api, "APIBaseURL", Environment.GetEnvironmentVariable(Scenes.ApiUrlSetting));
            Build.Set(api, "APIContentType", "application/x-www-form-urlencoded");
            Build.Set(api, "clientId", "flip-client");
            Build.Set(api, "clientSecret", "flip-secret");
            Build.Set(api, "APIFailureLogLevel", nl.SOLLETIX.Utils.Enums.LoggingLevel.Error);
            Build.Set(api, "APISuccessLogLevel", nl.SOLLETIX.Utils.Enums.LoggingLevel.Critical);
            Assets.CreateSceneLoader();
            Assets.CreateAudioManager();

            // The LevelLoader wakes before the camera: the camera controller's OnEnable asks it for the parallax.
            var parallax = Assets.CreateParallax(null);
            Assets.CreateLevelLoader(parallax);
            var camera = Build.Camera("Main Camera");
            parallax.GetComponent<Canvas>().worldCamera = camera;
            Build.Set(parallax, "focalPoint", camera.transform);
            var cameraController = camera.gameObject.AddComponent<LevelEditorCameraController>();
            camera.gameObject.AddComponent<LevelEditorDrawGrid>();

            var editorGo = Build.Object("LevelEditor");
            var editor = editorGo.AddComponent<LevelEditor>();
            // A waypoint may not go on the player, the goal or the test start (nor they on a waypoint).
            Build.Set(editorGo.AddComponent<BlockTypeExceptionWindow>(), "blockExceptions", new System.Collections.Generic.List<BlockTypeException> {
                new BlockTypeException { Block = Assets.Block("8 Modifier_Waypoint").GetPrefab(), CantPlaceOn = new[] { BlockType.Player, BlockType.Goal, BlockType.PlayTestStart } } });
            Build.Set(editor, "notSelectableTags", new string[0]);
            var testing = editorGo.AddComponent<LevelTesting>();
            Build.Set(testing, "testingPrefab", EditorPrefabs.Testing);
            Build.Set(testing, "backPrefab", EditorPrefabs.Back);

            var canvas = Build.Canvas("Canvas");
            var ui = EditorUI(canvas.transform, cameraController);
            Build.Set(editor, "editorUI", ui);
            LevelEditorMainPanel(canvas.transform, ui);
        }

        /// <summary>UILevelEditorMain: its children 0 and 1 are the bars that slide away for the background panel.</summary>
        static UILevelEditorMain EditorUI(Transform canvas, LevelEditorCameraController cameraController)
        {
            var go = Build.Object("UILevelEditorMain", canvas, true);
            Build.Stack(go, "Level Editor");
            var selection = go.AddComponent<ButtonSelection>();
            var ui = go.AddComponent<UILevelEditorMain>();
            Build.Set(ui, "thisStack", go.GetComponent<StackElement>());
            Build.Set(ui, "main", go.GetComponent<StackElement>());
            Build.Set(go.AddComponent<DisableObjects>(), "m_saObjectsToDisable", new[] { "Grid_Editor" });

            // Bottom bar: the tabs (one per ContentType) and the scroll view with one content per tab.
            var bottom = Build.Object("pn_Bottom", go.transform, true);
            var tabs = new Button[5];
            var tabIcons = new RectTransform[5];
            string[] tabNames = { "btn_Layout", "btn_Challenge", "btn_Modify", "btn_Decorate", "btn_Level" };
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i] = Build.Button(tabNames[i], bottom.transform);
                tabIcons[i] = Build.Image("img_Icon", tabs[i].transform).rectTransform;
            }
            Build.Set(selection, "buttons", tabs);
            Build.Set(ui, "buttonSprites", tabIcons);
            var scroll = Build.Object<ScrollRect>("scrollView", bottom.transform, true);
            var viewport = Build.Object("Viewport", scroll.transform, true);
            var contents = new RectTransform[5];
            for (int i = 0; i < contents.Length; i++)
                contents[i] = Build.Object("Content_" + (ContentType)i, viewport.transform, true).GetComponent<RectTransform>();
            scroll.viewport = viewport.GetComponent<RectTransform>();
            scroll.content = contents[0];
            Build.Set(ui, "scrollView", scroll);
            Build.Set(ui, "content", contents);
            Build.Set(ui, "buttonPrefab", EditorPrefabs.BlockButton);

            // Tool bar: the mode buttons, the current mode icon and the right view.
            var tools = Build.Object("pn_Tools", go.transform, true);
            Build.Set(ui, "img_ActiveIcon", Build.Image("img_ActiveIcon", tools.transform));
            Build.Set(ui, "editorModeSprites", new[] { Build.BlankSprite(), Build.BlankSprite(), Build.BlankSprite() });
            Build.Set(ui, "spr_Removing", Build.BlankSprite());
            Build.Set(ui, "transparentMidgroundImage", Build.BlankSprite());
            Build.Button("btn_ToggleRightView", tools.transform, ui.ActionToggleRightView);
            var right = Build.Object("rightView", tools.transform, true);
            Build.Set(ui, "rightView", right);
            Build.Button("btn_Select", right.transform, () => ui.ActionSelectionTool());
            Build.Button("btn_Remove", right.transform, ui.ActionRemoveClick);
            Build.Button("btn_Rotate", right.transform, ui.ActionRotateObjectClick);
            Build.Button("btn_Undo", right.transform, ui.ActionUndoClick);
            Build.Button("btn_Grid", right.transform, ui.ActionGridToggleClick);
            Build.Button("btn_Background", right.transform, ui.ActionOpenBackgroundPanel);
            Build.Button("btn_LevelSettings", right.transform, ui.ActionOpenWarpSettingsPanel);
            Build.Button("btn_Test", right.transform, ui.ActionTestLevel);
            Build.Set(ui, "btn_Exit", Build.Button("btn_Exit", tools.transform));

            // The blur is shown in the scene and hidden by UILevelEditorMain.Start (ToggleBlur).
            ui.img_Blur = Build.Image("img_Blur", go.transform).gameObject;

            // Background panel: child 1 holds the background choices, child 2 the midground choices,
            // each under <child>/Scroll View/Content.
            var background = Build.Object("pn_Background", go.transform, true);
            Build.Button("btn_CloseBackground", background.transform, ui.ActionOpenBackgroundPanel);
            Build.Set(ui, "backgroundImage", Choices("Backgrounds", background.transform, "img_Background"));
            Build.Set(ui, "midgroundImage", Choices("Midgrounds", background.transform, "img_Midground"));
            background.SetActive(false);
            Build.Set(ui, "pn_Background", background);
            Build.Set(ui, "backgroundSelectButton", EditorPrefabs.BackgroundSelectButton);

            // Level settings panel: grid size, clamping, level limits and clearing the level.
            var settings = Build.Object("pn_warpSettings", go.transform, true);
            Build.Set(ui, "sldr_GridWidth", GridSlider("sldr_GridWidth", settings.transform, 21, true));
            Build.Set(ui, "sldr_GridHeight", GridSlider("sldr_GridHeight", settings.transform, 16, false));
            Build.Set(ui, "IsClampXToggle", Build.Object<Toggle>("IsClampXToggle", settings.transform, true));
            Build.Set(ui, "IsClampYToggle", Build.Object<Toggle>("IsClampYToggle", settings.transform, true));
            Build.Set(ui, "LevelLimitsToggle", Build.Object<Toggle>("LevelLimitsToggle", settings.transform, true));
            Build.Object<Scrollbar>("Scrollbar", settings.transform, true);
            Build.Button("btn_ApplyLevelSettings", settings.transform, () => { ui.ActionApplyLevelSetting(); ui.ActionOpenWarpSettingsPanel(); });
            Build.Button("btn_CloseLevelSettings", settings.transform, ui.ActionOpenWarpSettingsPanel);
            Build.Button("btn_ClearLevel", settings.transform, () => nl.SOLLETIX.FlippedOut.LevelEditing.LevelEditor.Instance.ClearLevel());
            settings.SetActive(false);
            Build.Set(ui, "pn_warpSettings", settings);

            // The error popup (a level needs a player and a goal to be tested) and the not-uploaded panel.
            var error = Build.Object("pn_popup_error", go.transform, true);
            var errorStack = Build.Stack(error, "Editor Error");
            // The popups take input while the editor below them is deactivated.
            error.GetComponent<CanvasGroup>().ignoreParentGroups = true;
            Build.Text("txt_Error", error.transform, "A level needs a player and a goal");
            Build.Button("btn_CloseError", error.transform, () => { errorStack.ActionPop(); go.GetComponent<StackElement>().ActionPush(); });
            Build.Set(ui, "pn_popup_error", error);
            var notUploaded = Build.Object("LevelNotUploaded", go.transform, true);
            Build.Set(ui, "LevelNotUploaded", Build.Stack(notUploaded, "Level Not Uploaded"));
            notUploaded.GetComponent<CanvasGroup>().ignoreParentGroups = true;
            Build.Button("btn_NotUploadedHome", notUploaded.transform, ui.ReturnToHome);
            Build.Button("btn_CloseNotUploaded", notUploaded.transform, () => notUploaded.GetComponent<StackElement>().ActionPop());

            Build.Set(ui, "cameraEditor", cameraController);
            return ui;
        }

        /// <summary>A grid size slider with its label (SliderUIDisplay: "Width : 21 blocks").</summary>
        static Slider GridSlider(string name, Transform parent, float value, bool width)
        {
            var slider = Build.Slider(name, parent, 10, 50, value, true);
            Build.Text("txt_Size", slider.transform);
            Build.Set(slider.gameObject.AddComponent<SliderUIDisplay>(), "isWidthSlider", width);
            return slider;
        }

        /// <summary>A choices group of the background panel: Scroll View/Content at child 0, then a preview image.</summary>
        static Image Choices(string name, Transform panel, string image)
        {
            var group = Build.Object(name, panel, true);
            var view = Build.Object<ScrollRect>("Scroll View", group.transform, true);
            view.content = Build.Object("Content", view.transform, true).GetComponent<RectTransform>();
            return Build.Image(image, group.transform);
        }

        /// <summary>
        /// LevelEditorMain outside UILevelEditorMain (so it stays found while a test hides the editor's
        /// children): the level name button and the panel it opens, with its rename, save, don't-save and
        /// close buttons.
        /// </summary>
        static void LevelEditorMainPanel(Transform canvas, UILevelEditorMain ui)
        {
            var go = Build.Object("pn_levelEditorMain", canvas, true);
            // LevelEditorMain pops its own StackElement when it starts; the name button and panel keep their input.
            Build.Set(Build.Stack(go, "Level Editor Main"), "m_toggleUiInput", false);
            var main = go.AddComponent<LevelEditorMain>();
            Build.Set(main, "uiLevelEditorMain", ui);
            Build.Set(ui, "pn_levelEditorMain", main);

            var panel = Build.Object("pn_enterLevelName", go.transform, true);
            Build.Set(ui, "pn_enterLevelName", panel);
            var field = Build.InputField("if_LevelName", panel.transform);
            field.gameObject.AddComponent<InputValidator>();
            Build.Set(field.gameObject.AddComponent<AnimateSavePanel>(), "enterLevelNamePanel", panel);
            var nameInput = NameInput(field, Build.Button("btn_Rename", panel.transform, () => main.RenameLevel("")),
                ("txt_NameDisallowed", "That name is not allowed"), ("txt_NameDot", "The name can't start with a dot"));
            Build.Set(main, "nameInput", nameInput);
            field.onValueChanged.AddListener(text => main.CheckLevelName());
            // The name button opens the panel; save, don't-save and close close it.
            Build.Button("btn_EditName", go.transform, () => { panel.SetActive(true); main.UpdateLevelName(); });
            Build.Button("btn_Save", panel.transform, () => { ui.SaveClicked(); main.ReloadLevel(); ui.SetCameraScrollable(true); panel.SetActive(false); });
            Build.Button("btn_NotSave", panel.transform, () => { ui.NotSaveClicked(); panel.SetActive(false); });
            Build.Button("btn_CloseLevelName", panel.transform, () => { ui.HideBlur(); panel.SetActive(false); });
            panel.SetActive(false);
        }

        /// <summary>A NameInput on the field's object: the valid (0) and invalid (1) messages, then those of any further states, and the submit button.</summary>
        internal static NameInput NameInput(InputField field, Button submit, params (string name, string text)[] more)
        {
            var nameInput = field.gameObject.AddComponent<NameInput>();
            nameInput.if_NameInput = field;
            nameInput.btn_Submit = submit;
            Build.Set(nameInput, "tf_Messages", new Transform[] {
                Build.Text("txt_NameValid", field.transform, "Enter a name").transform,
                Build.Text("txt_NameInvalid", field.transform, "The name needs at least two characters").transform }
                .Concat(more.Select(m => Build.Text(m.name, field.transform, m.text).transform)).ToArray());
            return nameInput;
        }
    }
}
