// The Main_Scene: the level being played. GameController takes the level from the LevelHolder;
// the main camera follows the player (PlayerCameraController), a second camera renders the wrapping
// level for InfiniteCamera onto a RawImage; the parallax background, the LevelLoader, the game's
// AudioManager with its sound pools, and GameUIController's canvas: the on-screen Left/Right/Jump/Flip
// controls, the pause button and timer, the pause, finish, community finish, upload and game-over
// panels, and the LevelFading overlay.
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void MainScene()
        {
            Build.Object<EventSystem>("EventSystem");

            var camera = Build.Camera("Main Camera");
            camera.gameObject.AddComponent<PlayerCameraController>();

            var parallax = Assets.CreateParallax(camera);
            Assets.CreateLevelLoader(parallax);
            Assets.CreateAudioManager();

            var background = Build.Object("Background");
            background.AddComponent<SpriteRenderer>().sprite = Build.BlankSprite();

            var canvas = Build.Canvas("Canvas");
            var levelView = Build.Object<RawImage>("img_Level", canvas.transform, true);
            var infiniteCamera = InfiniteCameraObject(levelView);

            var controllerGo = Build.Object("GameController");
            var controller = controllerGo.AddComponent<GameController>();
            Build.Set(controller, "tf_Background", background.transform);

            GameUI(canvas.transform, controller);
            // Only the game scene fades in: it lets the level start, where a test level in the editor starts itself.
            var fading = Build.Image("img_LevelFading", canvas.transform);
            fading.color = Color.black;
            fading.gameObject.AddComponent<LevelFading>().GameController = controller;
        }

        /// <summary>The camera that renders the level for InfiniteCamera (not the main camera).</summary>
        static InfiniteCamera InfiniteCameraObject(RawImage image)
        {
            var cam = Build.Camera("InfiniteCamera", "Untagged");
            var infinite = cam.gameObject.AddComponent<InfiniteCamera>();
            Build.Set(infinite, "image", image);
            Build.Set(infinite, "fakeWarpPrefab", Assets.FakeWarpPrefab);
            Build.Set(infinite, "levelLimit", Assets.LevelLimitPrefab);
            return infinite;
        }

        /// <summary>The setting that makes a build read the keyboard and gamepad instead of the on-screen
        /// controls: "1". The two exclude each other, as ControllerInputManager writes its buttons every frame.</summary>
        public const string ControllerInputSetting = "GAME_CONTROLLER_INPUT";

        /// <summary>The ControllerInputManager that GameController requires: its axes, read unless the
        /// build plays with the on-screen controls (useMobileInput). GameController hands it the player.</summary>
        static void ControllerInput(GameController controller)
        {
            var input = controller.GetComponent<ControllerInputManager>();
            Build.Set(input, "inputs", Assets.AxisInputs(
                ("Horizontal", -0.5f, Buttons.Left, Condition.LessThan),
                ("Horizontal", 0.5f, Buttons.Right, Condition.GreaterThan),
                ("Jump", 0.5f, Buttons.A, Condition.GreaterThan),
                ("Flip", 0.5f, Buttons.B, Condition.GreaterThan)));
            Build.Set(input, "useMobileInput", System.Environment.GetEnvironmentVariable(ControllerInputSetting) != "1");
        }

        static void GameUI(Transform canvas, GameController controller)
        {
            ControllerInput(controller);
            var go = Build.Object("GameUI", canvas, true);
            var ui = go.AddComponent<GameUIController>();

            // On-screen controls: each trigger sits in a group whose child 1 is its icon.
            var controls = Build.Object("PlayerControls", go.transform, true);
            // At the screen's centre, as the settings panel: the saved control positions are from there.
            controls.transform.localPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
            var left = ControlButton("btn_Left", controls.transform, out var leftGroup);
            var right = ControlButton("btn_Right", controls.transform, out var rightGroup);
            var jump = ControlButton("btn_Jump", controls.transform, out var jumpGroup);
            var flip = ControlButton("btn_Flip", controls.transform, out var flipGroup);
            Build.Set(ui, "btn_MoveLeft", left);
            Build.Set(ui, "btn_MoveRight", right);
            Build.Set(ui, "btn_Jump", jump);
            Build.Set(ui, "btn_Flip", flip);
            var movement = Build.Object("PlayerMovement", go.transform, true);
            Build.Set(ui, "PlayerMovement", movement.transform);

            var pauseGroup = Build.Object("grp_Pause", go.transform, true).GetComponent<RectTransform>();
            Build.Button("btn_Pause", pauseGroup, ui.ActionPause);
            Build.Text("txt_Timer", go.transform, "00:00:00").gameObject.AddComponent<InGameTimer>();

            Build.Set(ui, "fadeOnFinish", new[] { leftGroup, rightGroup, jumpGroup, flipGroup, pauseGroup });
            Build.Set(ui, "disableAfterFinish", new[] { controls.transform, pauseGroup.transform });

            PausePanel(go.transform, ui);
            FinishPanel(go.transform, ui);
            CommunityFinishPanel(go.transform, ui);
            UploadPanel(go.transform, ui);

            var gameOver = Panel("pn_GameOver", go.transform, "Game Over");
            Build.Text("txt_GameOver", gameOver.transform, "GAME OVER");
            Build.Set(controller, "pn_GameOver", gameOver);
        }

        /// <summary>A group (RectTransform) with the EventTrigger image as child 0 and an icon as child 1.</summary>
        static EventTrigger ControlButton(string name, Transform parent, out RectTransform group)
        {
            group = Build.Object("grp_" + name.Substring(4), parent, true).GetComponent<RectTransform>();
            group.sizeDelta = new Vector2(200, 200);
            var image = Build.Image(name, group);
            var trigger = image.gameObject.AddComponent<EventTrigger>();
            Build.Image("img_Icon", group);
            return trigger;
        }

        /// <summary>A panel as a StackElement, hidden at first. GameUIController shows and hides it by
        /// activation alone, so the element leaves its input on (no CanvasGroup toggling).</summary>
        static GameObject Panel(string name, Transform parent, string screenName)
        {
            var go = Build.Object(name, parent, true);
            go.AddComponent<Image>().sprite = Build.BlankSprite();
            var stack = go.AddComponent<StackElement>();
            Build.Set(stack, "m_name", screenName);
            Build.Set(stack, "m_toggleUiInput", false);
            go.SetActive(false);
            return go;
        }

        static void PausePanel(Transform parent, GameUIController ui)
        {
            var pn = Panel("pn_LevelPause", parent, "Pause");
            Build.Set(ui, "pn_LevelPause", pn.transform);
            Build.Set(ui, "txt_PauseLevelName", Build.Text("txt_PauseLevelName", pn.transform));
            Build.Set(ui, "txt_PauseLevelBy", Build.Text("txt_PauseLevelBy", pn.transform));
            Build.Set(ui, "txt_CurrentTime", Build.Text("txt_CurrentTime", pn.transform));
            Build.Button("btn_Continue", pn.transform, ui.ActionContinue);
            Build.Button("btn_Restart", pn.transform, () => ui.ActionReset(true));
            Build.Button("btn_Home", pn.transform, () => ui.ActionBack(true));
        }

        static void FinishPanel(Transform parent, GameUIController ui)
        {
            var pn = Panel("pn_LevelFinish", parent, "Level Finish");
            Build.Set(ui, "pn_LevelFinish", pn.transform);
            Build.Set(ui, "txt_FinishLevelName", Build.Text("txt_FinishLevelName", pn.transform));
            Build.Set(ui, "txt_FinishLevelBy", Build.Text("txt_FinishLevelBy", pn.transform));
            Build.Set(ui, "txt_FinishTime", Build.Text("txt_FinishTime", pn.transform));
            // Next goes back to the play menu (HomeUI reopens it), where the next level waits.
            Build.Set(ui, "nextButton", Build.Button("btn_Next", pn.transform, () => ui.ActionBack(false)));
            var upload = Build.Button("btn_Upload", pn.transform, () => ui.UploadConfirmationActive(true));
            upload.gameObject.SetActive(false);
            Build.Set(ui, "btn_Upload", upload);
            Build.Button("btn_Retry", pn.transform, () => ui.ActionReset(false));
            Build.Button("btn_FinishHome", pn.transform, () => ui.ActionBack(false));
        }

        static void CommunityFinishPanel(Transform parent, GameUIController ui)
        {
            var pn = Panel("pn_LevelFinishCommunity", parent, "Level Finish Community");
            Build.Set(ui, "pn_LevelFinishCommunity", pn.transform);
            Build.Set(ui, "txt_FinishLevelNameCommunity", Build.Text("txt_FinishLevelNameCommunity", pn.transform));
            Build.Set(ui, "txt_FinishTimeCommunity", Build.Text("txt_FinishTimeCommunity", pn.transform));

            var scroll = Build.Object<CustomScrollRect>("sr_Highscores", pn.transform, true);
            var viewport = Build.Object("Viewport", scroll.transform, true);
            var content = Build.Object<Rows>("Content", viewport.transform, true).gameObject;
            scroll.viewport = viewport.GetComponent<RectTransform>();
            scroll.content = content.GetComponent<RectTransform>();
            // anchored to the viewport's top, as Home's lists are, so the list opens on rank 1
            scroll.content.anchorMin = new Vector2(0.5f, 1);
            scroll.content.anchorMax = new Vector2(0.5f, 1);
            scroll.content.pivot = new Vector2(0.5f, 1);
            scroll.content.anchoredPosition = Vector2.zero;
            scroll.horizontal = false;
            Build.Set(ui, "sr_scrollRect", scroll);
            Build.Set(ui, "tf_HighscoreElementContent", content.transform);
            Build.Set(ui, "highscoreElement", Assets.HighscoreElementPrefab);
            var loading = Build.Image("img_Loading", pn.transform).gameObject;
            loading.SetActive(false);
            Build.Set(ui, "loadingObject", loading);

            // The like buttons' child 0 is the icon that turns green or red.
            var like = Build.Button("btn_Like", pn.transform, () => ui.UpdateLevelLike(true));
            Build.Image("img_Icon", like.transform).transform.SetAsFirstSibling();
            var dislike = Build.Button("btn_Dislike", pn.transform, () => ui.UpdateLevelLike(false));
            Build.Image("img_Icon", dislike.transform).transform.SetAsFirstSibling();
            Build.Set(ui, "btn_Like", like);
            Build.Set(ui, "btn_Dislike", dislike);
            Build.Button("btn_CommunityRetry", pn.transform, () => ui.ActionReset(false));
            Build.Button("btn_CommunityHome", pn.transform, () => ui.ActionBack(false));
        }

        /// <summary>A list's content that takes the height of the rows under it, a high-score row's each, as a layout group with a size fitter would.</summary>
        sealed class Rows : MonoBehaviour
        {
            void Update()
            {
                var rect = (RectTransform)transform;
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.childCount * ((RectTransform)Assets.HighscoreElementPrefab.transform).rect.height);
            }
        }

        static void UploadPanel(Transform parent, GameUIController ui)
        {
            var pn = Build.Object("pn_UploadConfirmation", parent, true);
            pn.AddComponent<Image>().sprite = Build.BlankSprite();
            Build.Set(ui, "pn_UploadConfirmation", pn.transform);

            var confirm = Build.Object("pn_Confirm", pn.transform, true);
            Build.Set(ui, "pn_Confirm", confirm.transform);
            Build.Set(ui, "txt_UploadConfirmationName", Build.Text("txt_UploadConfirmationName", confirm.transform));
            Build.Button("btn_ConfirmUpload", confirm.transform, ui.BtnPressedUploadCurrentLevel);
            Build.Button("btn_CancelUpload", confirm.transform, () => ui.UploadConfirmationActive(false));

            var goBack = Build.Object("pn_GoBack", pn.transform, true);
            Build.Set(ui, "pn_GoBack", goBack.transform);
            Build.Set(ui, "txt_UploadedConfirmedHeader", Build.Text("txt_UploadedConfirmedHeader", goBack.transform));
            Build.Set(ui, "txt_isPublishedText", Build.Text("txt_isPublishedText", goBack.transform));
            Build.Button("btn_UploadDone", goBack.transform, () => ui.UploadConfirmationActive(false));

            var failed = Build.Object("pn_Failed", pn.transform, true);
            Build.Set(ui, "pn_Failed", failed.transform);
            Build.Set(ui, "txt_UploadFailedText", Build.Text("txt_UploadFailedText", failed.transform));
            Build.Button("btn_UploadRetry", failed.transform, ui.BtnPressedUploadCurrentLevel);
            Build.Button("btn_UploadClose", failed.transform, () => ui.UploadConfirmationActive(false));

            goBack.SetActive(false);
            failed.SetActive(false);
            pn.SetActive(false);
        }
    }
}
