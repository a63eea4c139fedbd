/*
 * Drives the home screen intro. Without saved credentials, the camera follows the player walking
 * right until a checkpoint brings up the login or register panel. After a sign-in, a registration
 * or the finish, ShowMenu pans and zooms the camera, blurs the background and starts
 * HomeScreenIntro to animate the home buttons in. If a username and password are already in
 * PlayerPrefs, Start skips all of this and logs in directly. The player's InputState is the shared
 * control: Right on makes the player walk, Right off stops it.
 */
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI.Home;
using nl.SOLLETIX.FlippedOut.UI.Profile;
using nl.SOLLETIX.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.Managers;


namespace nl.SOLLETIX.FlippedOut.UI
{

    public class CameraAnimation : MonoBehaviour
    {
        [Tooltip("A reference to the checkpoint")]
        [SerializeField]
        private CollectibleCheckpoint checkpoint;

        [Tooltip("A reference to the stack element on the login or register panel")]
        [SerializeField]
        private StackElement loginOrRegister;

        [Tooltip("A reference to the stack element on the login panel")]
        [SerializeField]
        private StackElement login;

        [Tooltip("A reference to the chest script on the chest")]
        [SerializeField]
        private ChestScript chest;

        [Tooltip("The blur image")]
        [SerializeField]
        private RectTransform img_Blur;

        [Tooltip("The home UI")]
        [SerializeField]
        private HomeUI homeUI;

        [SerializeField]
        [Tooltip("The main three buttons on the home page")]
        private GameObject[] HomeElements;

        [SerializeField]
        [Tooltip("The background")]
        private GameObject Background;

        [SerializeField]
        [Tooltip("The main blur image")]
        private GameObject img_blur;

        /// <summary>
        /// The values below tune the three animation stages; positions are camera world coordinates
        /// and times are seconds.
        /// </summary>
        [Header("Animation Values")]

            [Header("Initial")]
            [SerializeField]
            [Tooltip("y pos after initial camera down movement")]
            private float initialCameraDownMovement = 2f;
            [SerializeField]
            [Tooltip("x pos after initial camera right movement")]
            private float initialCameraMoveRight = -9f;
            [SerializeField]
            [Tooltip("camera move right time")]
            private float initialCameraMoveRightTime = 1.5f;

            [Header("ShowMenu")]
            [SerializeField]
            [Tooltip("amount to add to camera x pos")]
            private float showMenuCameraPosXAdditionAmount = 4f;
            [SerializeField]
            [Tooltip("y pos of camera")]
            private float showMenuCameraPosY = 61.2f;
            [SerializeField]
            [Tooltip("z pos of camera")]
            private float showMenuCameraPosZ = -10f;
            [SerializeField]
            [Tooltip("Amount of time camera movement takes")]
            private float showMenuCameraTime = 5f;
            [SerializeField]
            [Tooltip("Camera movement ease")]
            private LeanTweenType showMenuCameraEase = LeanTweenType.easeOutBack;
            [SerializeField]
            [Tooltip("Start size of camera")]
            private float showMenuCameraStartSize = 3.5f;
            [SerializeField]
            [Tooltip("End size of camera")]
            private float showMenuCameraEndSize = 6.5f;
            [SerializeField]
            [Tooltip("Amount of blur in animation")]
            private float amountToBlur = 10f;
            [SerializeField]
            [Tooltip("The end blur amount")]
            private float blurEndAmount = 2.2f;
            [SerializeField]
            [Tooltip("The blur time")]
            private float blurTime = 2f;

            [Header("HomeScreenIntro")]
            [SerializeField]
            [Tooltip("The main animation time")]
            private float animationTime = 0.75f;
            [SerializeField]
            [Tooltip("The button translation amount on the Y axis")]
            private float buttonTranslationAmount = 40f;
            [SerializeField]
            [Tooltip("The button background alpha")]
            private float buttonBackgroundAlpha = 0.49f;
            [SerializeField]
            [Tooltip("Time for button fade")]
            private float buttonFadeTime = 2f;
        
        /// <summary>
        /// Set in Start: true when stored credentials triggered the direct login, false when the
        /// intro animation runs.
        /// </summary>
        public bool AutoLogIn;

        [SerializeField]
        [Header("Other")]
        [Tooltip("Everything within the profile area")]
        private RectTransform[] ProfileArea;

        [Tooltip("The username input field")]
        [SerializeField]
        private InputField if_Username;

        [Tooltip("The password input field")]
        [SerializeField]
        private InputField if_Password;

        [Tooltip("A reference to the profile creation script")]
        [SerializeField]
        private ProfileCreation profileCreation;

        [SerializeField] private GameObject goPlayer;
        [SerializeField] private GameObject goBackground;

        /// <summary>
        /// Taken from the player in Start; every later call that starts or stops walking goes
        /// through it.
        /// </summary>
        private InputState inputState;

        /// <summary>
        /// Guards PlayerHitCheckpoint so the panel is pushed only the first time the checkpoint is
        /// reached.
        /// </summary>
        private bool hitChest;

        private float blurSpacing;

        private void Awake() {
            // Falls back to the object tagged "Player" when none is assigned. This happens in
            // Awake so that Start can read its InputState.
            if (!goPlayer) {
                goPlayer = GameObject.FindGameObjectWithTag("Player");
            }
        }

        void Start ()
        {
            inputState = goPlayer.GetComponent<InputState>();

            checkpoint.MainGame = false;
            chest.MainGame = false;
            hitChest = false;
            
            blurSpacing = 0;
            // The blur starts at 0, so the scene is sharp until ShowMenu tweens the "_Size"
            // property up.
            img_Blur.GetComponent<Image>().material.SetFloat("_Size", blurSpacing);
            Shader.SetGlobalFloat("Spacing", 0);

            // Home buttons are shrunk and hidden now so HomeScreenIntro can grow them from 0.4 to
            // full size.
            LoadButtons();

            foreach (RectTransform RectT in ProfileArea)
            {
                if (RectT.gameObject.activeSelf)
                {
                    // A zero-length tween sets alpha to 0 at once. Only active elements are hidden
                    // here, and HomeScreenIntro fades them all back in.
                    LeanTween.alpha(RectT, 0f, 0f);
                }
            }

            string username = PlayerPrefs.GetString("Username");
            string password = PlayerPrefs.GetString("Password");

            // Both values must be non-empty; if either is missing, the player goes through the
            // intro animation instead.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                AutoLogIn = true;

                if_Username.text = username;
                if_Password.text = password;
                // The player is hidden because the walking intro is skipped entirely.
                goPlayer.SetActive(false);

                profileCreation.Login(false);
                homeUI.ResetEverything();
            }
            else
            {
                AutoLogIn = false;
                StartCoroutine(InitialAnimation());
            }
        }

        public void PlayerHitCheckpoint() {
            if (!hitChest) {
                // The walk stops before the panel appears, so the player stays at the checkpoint
                // while the user chooses.
                inputState.SetButtonValue(Buttons.Right, false);
                loginOrRegister.ActionPush();
                hitChest = true;
            }
        }

        public void BtRegisterPressed()
        {
            StartCoroutine(ShowMenu());
        }

        public void BtLogInPressed()
        {
            StartCoroutine(ShowMenu());
        }

        public void SignedIn() {
            login.ActionPop();
            // Resumes walking right once the login panel has been popped.
            inputState.SetButtonValue(Buttons.Right, true);
        }

        public void PlayerHitFinish()
        {
            inputState.SetButtonValue(Buttons.Right, false);
            StartCoroutine(ShowMenu());
        }

        // Loads the buttons to be scaled down initially before animation
        public void LoadButtons()
        {
            foreach (GameObject obj in HomeElements)
            {
                // Zero-duration tweens apply the 0.4 scale and zero alpha immediately.
                LeanTween.scale(obj, new Vector3(0.4f, 0.4f, 0.4f), 0f);
                LeanTween.alpha((RectTransform)obj.transform, 0f, 0f);
            }
        }

        // Initial camera animation coroutine.
        IEnumerator InitialAnimation()
        {

            // First the camera drops to initialCameraDownMovement over 2 seconds and the coroutine
            // waits for it. Then the player starts walking and the camera pans to
            // initialCameraMoveRight.
            Vector3 ePos = transform.position;
            ePos.y = initialCameraDownMovement;

            float time = MoveCamera(ePos, 2f, LeanTweenType.easeInOutSine);

            yield return new WaitForSeconds(time);

            inputState.SetButtonValue(Buttons.Right, true);

            ePos = transform.position;
            ePos.x = initialCameraMoveRight;

            time = MoveCamera(ePos, initialCameraMoveRightTime, LeanTweenType.easeOutSine);

            // Waits only half the pan time (0.75 s with the default 1.5), so the coroutine ends
            // while the camera is still moving.
            yield return new WaitForSeconds(time / 2f);

            yield return true;
        }

        // Animation coroutine to show menu.
        IEnumerator ShowMenu() {

            // With the defaults, the target keeps the current x plus 4 but takes absolute y 61.2
            // and z -10. The move and the zoom both run over showMenuCameraTime.
            Vector3 ePos = transform.position;
            ePos.z = showMenuCameraPosZ;
            ePos.y = showMenuCameraPosY;
            ePos.x += showMenuCameraPosXAdditionAmount;

            MoveCamera(ePos, showMenuCameraTime, showMenuCameraEase);

            LeanTween.value(showMenuCameraStartSize, showMenuCameraEndSize, showMenuCameraTime).setOnUpdate(
                (float value) =>
                {
                    // The zoom runs alongside the camera move, widening the orthographic view from
                    // 3.5 to 6.5 by default.
                    Camera.main.orthographicSize = value;
                }
            ).setEase(LeanTweenType.easeInOutSine); ;

            // The panel slides 800 units up in 0.2 s. After the half-second wait its children are
            // destroyed and the emptied panel snaps back to its original position.
            Vector3 panelPos = loginOrRegister.gameObject.transform.position;
            panelPos.y += 800f;
            LeanTween.move(loginOrRegister.gameObject, panelPos, 0.2f);

            yield return new WaitForSeconds(0.5f);

            foreach (Transform child in loginOrRegister.transform) {
                GameObject.Destroy(child.gameObject, 0.05f);
            }

            panelPos.y -= 800f;

            LeanTween.move(loginOrRegister.gameObject, panelPos, 0f);

            // The blur rises to amountToBlur over blurTime, and the coroutine waits that long. It
            // then eases back to blurEndAmount, leaving a light blur behind the home screen.
            LeanTween.value(0f, amountToBlur, blurTime).setOnUpdate(
                (float value) => {
                    if (img_Blur) {
                        // The null check stops the tween from writing to the material once the
                        // blur image has been destroyed.
                        img_Blur.GetComponent<Image>().material.SetFloat("_Size", value);
                    }
                }
            ).setEase(LeanTweenType.easeInOutSine);

            yield return new WaitForSeconds(blurTime);

            LeanTween.value(amountToBlur, blurEndAmount, blurTime).setOnUpdate(
                (float value) =>
                {
                    if (img_Blur)
                    {
                        img_Blur.GetComponent<Image>().material.SetFloat("_Size", value);
                    }
                }
            ).setEase(LeanTweenType.easeInOutSine);

            // The player is hidden and the home intro starts while the second blur tween is still
            // running.
            goPlayer.SetActive(false);

            StartCoroutine(HomeScreenIntro());

            yield return null;
        }

        /// <summary>
        /// The intro animation for the home screen
        /// </summary>
        public IEnumerator HomeScreenIntro()
        {
            int i;

            // Move buttons up.
            for (i = 0; i < HomeElements.Length; i++)
            {

                // Each element is moved up by buttonTranslationAmount and tweened back over twice
                // animationTime, so it ends at its layout position.
                Vector3 originalPos = HomeElements[i].transform.position;
                HomeElements[i].transform.position = originalPos + new Vector3(0, buttonTranslationAmount, 0);
                LeanTween.move(HomeElements[i], originalPos, animationTime * 2f).setEase(LeanTweenType.easeInOutSine);
            }

            for (i = 0; i < ProfileArea.Length; i++)
            {

                // The third profile element fades to 0.6 alpha instead of full opacity.
                if (i == 2)
                {
                    LeanTween.alpha(ProfileArea[i], 0.6f, buttonFadeTime);
                }

                else
                {
                    LeanTween.alpha(ProfileArea[i], 1f, buttonFadeTime);
                }
            }

            for (i = 0; i < HomeElements.Length; i++)
            {
                // Elements grow one after another, each waiting animationTime (0.75 s by default)
                // before the next starts, so three buttons take 2.25 s. Every element needs a
                // child 1, and that child needs a child of its own.
                LeanTween.scale(HomeElements[i], Vector3.one, animationTime).setEaseOutBack();
                LeanTween.alpha((RectTransform)HomeElements[i].transform, 1f, animationTime);
                LeanTween.alpha((RectTransform)HomeElements[i].transform.GetChild(1), buttonBackgroundAlpha, animationTime);
                LeanTween.alpha((RectTransform)HomeElements[i].transform.GetChild(1).GetChild(0), 1f, animationTime);
                yield return new WaitForSeconds(animationTime);
            }

            // Interaction is enabled only after every button has finished its entry.
            homeUI.SetButtonPositions();
            homeUI.ToggleInteractivity();

            //This allows the user to interact with the rendered ui outside of the object
            homeUI.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

            // The feedback panel appears 5 s later, and only when the start count is exactly 2 and
            // no int is stored under the current application version key.
            if (PlayerPrefs.GetInt("NbStarts") == 2 && PlayerPrefs.GetInt(Application.version, 0) == 0)
            {
                yield return new WaitForSeconds(5f);
                homeUI.pn_Feedback.SetActive(true);
                AnalyticsManager.LogScreenChange("Feedback", "Home");
            }

            yield return null;
        }

        // Common movement class to use for camera movement.
        private float MoveCamera(Vector3 to, float time = 2f, LeanTweenType ease = LeanTweenType.easeInOutSine) {

            // Returns the duration so callers can wait for the move with WaitForSeconds.
            LeanTween.move(gameObject, to, time).setEase(ease);

            return time;
        }
    }
}
