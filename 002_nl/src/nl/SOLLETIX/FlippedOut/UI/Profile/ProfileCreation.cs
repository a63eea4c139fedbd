/*
 * Runs the login and registration panel: it checks the two text fields, calls APIManager, and
 * switches between the main panel, a loading object and an error box. Register and Login both hide
 * the main panel first. Then CheckInputFields restores it with an error, or the API callback
 * restores it when the request ends. A successful registration chains into Login(false), which
 * repeats the checks and sends a login request with the same fields. A successful login stores the
 * user in the static CurrentUserInfo that ProfileBoard reads, saves the credentials in PlayerPrefs
 * and hands control to the camera animation instead of showing the main panel again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.Utils;
using nl.SOLLETIX.FlippedOut.API;
using UnityEngine.SceneManagement;
using AnalyticsManager = nl.SOLLETIX.Managers.AnalyticsManager;
using static nl.SOLLETIX.FlippedOut.API.APIManager;

namespace nl.SOLLETIX.FlippedOut.UI.Profile
{
    public class ProfileCreation : MonoBehaviour, IDataShower
    {
        [Tooltip("Input fields")]
        [SerializeField] private Text txt_LoginUsernameInputField;
        [Tooltip("Input fields")]
        [SerializeField] private Text txt_LoginPasswordInputField;
        [Tooltip("A reference to the camera animation script")]
        [SerializeField] private CameraAnimation cameraAnimation;
        [Tooltip("The loading object")]
        [SerializeField] private GameObject loadingObject;
        [Tooltip("The main panel")]
        [SerializeField] private GameObject pn_Main;
        [Tooltip("The error box")]
        [SerializeField] private Text txt_ErrorBox;
        [Tooltip("The text for the user name on the profile")]
        [SerializeField] private Text txt_UsernameProfile;
        /// <summary>
        /// The screen starts with only the main panel visible; Register and Login toggle these same
        /// objects later.
        /// </summary>
        private void Start()
        {
            //hide loading object and error box
            loadingObject.SetActive(false);
            txt_ErrorBox.gameObject.SetActive(false);
        }

        /// <summary>
        /// Register a user with the API
        /// </summary>
        public void Register()
        {
            //show the load bar
            loadingObject.SetActive(true);
            // The panel is hidden before the checks run; if CheckInputFields fails it reactivates
            // the panel itself, so nothing here restores it.
            pn_Main.SetActive(false);

            //check if the input fields contains atleast 6 characters
            //if yes send registration request
            //otherwise display error message
            if (CheckInputFields())
            {
                string username = txt_LoginUsernameInputField.text;
                string password = txt_LoginPasswordInputField.text;

                loadingObject.SetActive(true);
                // The callback runs when the request completes, and until then the loading object
                // shows and the main panel stays hidden.
                APIManager.Instance.RegisterUser(username, password, (response) =>
                {
                    // Both outcomes take the same branch, and response.Data decides between them.
                    // A response that is neither skips the error box and only restores the panel
                    // below.
                    if (response.HasSucceeded || response.HasFailed)
                    {
                        Debug.Log(response.Data);
                        // Data is tested as a boolean; true means the account was created.
                        if (response.Data)
                        {
                            //log event for analytics
                            AnalyticsManager.LogEvent("USER_REGISTER");
                            //log in after registration
                            Login(false);
                            // Returning skips the panel restore below, leaving the loading state
                            // to the Login flow that has just started.
                            return;
                        }
                        else
                        {
                            txt_ErrorBox.gameObject.SetActive(true);
                            // The status code comes from APIManager's latest request and is read
                            // inside this callback.
                            switch (APIManager.Instance.LastRequestErrorCode())
                            {
                                // 409 is reported as a taken name and 503 as no connection; any
                                // other code is appended to the message shown to the user.
                                case 409: //conflict
                                    DisplayError("This user already exists");
                                    AnalyticsManager.LogEvent("USER_INPUTFIELD_NAME_TAKEN");
                                    break;
                                case 503: //no internet
                                    DisplayError("No internet: check your connection");
                                    break;
                                default: //unknown error
                                    DisplayError("Something went wrong: please try again later\n" +
                                                 "Error : " + APIManager.Instance.LastRequestErrorCode());
                                    break;
                            }
                        }
                    }

                    // Every path reaches this except the successful registration above.
                    loadingObject.SetActive(false);
                    pn_Main.SetActive(true);
                });
            }
        }

        /// <summary>
        /// Checks the input fields for correct input
        /// </summary>
        /// <returns>Returns true if the input checks out, returns false if the input is wrong</returns>
        bool CheckInputFields()
        {
            // The checks run in a fixed order and stop at the first failure, so only one message
            // shows. For example, username "abc" with an empty password fails the empty-password
            // check and reports that, not the short username.
            if (txt_LoginPasswordInputField.text.Length == 0 && txt_LoginUsernameInputField.text.Length == 0)
            {
                // Each failure hides the loading object and shows the main panel again, undoing
                // what Register and Login set before calling this.
                loadingObject.SetActive(false);
                pn_Main.SetActive(true);
                txt_ErrorBox.gameObject.SetActive(true);
                DisplayError("Please fill the input fields");
                AnalyticsManager.LogEvent("USER_INPUTFIELDS_EMPTY");
                return false;
            }

            if (txt_LoginUsernameInputField.text.Length == 0)
            {
                loadingObject.SetActive(false);
                pn_Main.SetActive(true);
                txt_ErrorBox.gameObject.SetActive(true);
                DisplayError("Please provide a username");
                AnalyticsManager.LogEvent("USER_INPUTFIELD_USERNAME_EMPTY");
                return false;
            }
            if (txt_LoginPasswordInputField.text.Length == 0)
            {
                loadingObject.SetActive(false);
                pn_Main.SetActive(true);
                txt_ErrorBox.gameObject.SetActive(true);
                DisplayError("Please provide a password");
                AnalyticsManager.LogEvent("USER_INPUTFIELD_PASSWORD_EMPTY");
                return false;
            }
            // Length counts UTF-16 characters: "12345" fails this check, and "123456" passes.
            if (txt_LoginPasswordInputField.text.Length < 6)
            {
                loadingObject.SetActive(false);
                pn_Main.SetActive(true);
                txt_ErrorBox.gameObject.SetActive(true);
                DisplayError("Password must contain least 6 characters");
                AnalyticsManager.LogEvent("USER_INPUTFIELD_PASSWORD_TOO_SHORT");
                return false;
            }
            if (txt_LoginUsernameInputField.text.Length < 6)
            {
                loadingObject.SetActive(false);
                pn_Main.SetActive(true);
                txt_ErrorBox.gameObject.SetActive(true);
                DisplayError("Username must contain least 6 characters");
                AnalyticsManager.LogEvent("USER_INPUTFIELD_USERNAME_TOO_SHORT");
                return false;
            }
            // This check runs last; only a device with no network at all fails here, so
            // server-side failures still reach the API callbacks.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                loadingObject.SetActive(false);
                pn_Main.SetActive(true);
                txt_ErrorBox.gameObject.SetActive(true);
                DisplayError("No internet: check your connection");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Displays a error message in the error box
        /// </summary>
        /// <param name="a_error">The error that will be shown</param>
        void DisplayError(string a_error)
        {
            // Only the text is set here; callers must activate the error box themselves, and every
            // caller does so first.
            txt_ErrorBox.text = a_error;
        }

        /// <summary>
        /// Login with a user with the API
        /// </summary>
        public void Login(bool raiseEvent = true)
        {
            //show the load bar
            loadingObject.SetActive(true);
            // raiseEvent only controls the USER_LOGIN analytics event; Register passes false.
            pn_Main.SetActive(false);

            //check if the input fields contains atleast 6 characters
            //if yes send login request
            //otherwise display error message
            if (CheckInputFields())
            {
                string username = txt_LoginUsernameInputField.text;
                string password = txt_LoginPasswordInputField.text;

                loadingObject.SetActive(true);
                APIManager.Instance.Login(username, password, (response) =>
                {
                    // A success without data skips both branches and goes to the panel restore
                    // below, with no error message.
                    if (response.HasSucceeded)
                    {
                        if (response.HasData)
                        {
                            if(raiseEvent) { AnalyticsManager.LogEvent("USER_LOGIN"); }

                            // ProfileBoard later reads this static state.
                            CurrentUserInfo.user = response.Data;
                            CurrentUserInfo.localUserName = response.Data.s_username;

                            // When the camera animation logs in automatically, its transition is
                            // not started from here.
                            if(!cameraAnimation.AutoLogIn)
                            {
                                cameraAnimation.BtLogInPressed();
                            }
                            txt_UsernameProfile.text = CurrentUserInfo.user.s_username;

                            // The credentials are saved under fixed PlayerPrefs keys, and the
                            // failure branch reads Username back.
                            PlayerPrefs.SetString("Username", CurrentUserInfo.user.s_username);
                            PlayerPrefs.SetString("Password", CurrentUserInfo.user.s_password);
                            loadingObject.SetActive(false);
                            AnalyticsManager.LogScreenChange("Menu", "Home");
                            // Returning leaves the main panel hidden, because the camera
                            // transition takes over the screen.
                            return;
                        }
                    }
                    else if (response.HasFailed)
                    {
                        // Falls back to the name saved by an earlier successful login and clears
                        // the user, so CurrentUserInfo.user is null after a failed login.
                        string name = PlayerPrefs.GetString("Username");
                        txt_UsernameProfile.text = name;
                        CurrentUserInfo.localUserName = name;
                        CurrentUserInfo.user = null;
                        txt_ErrorBox.gameObject.SetActive(true);
                        switch (APIManager.Instance.LastRequestErrorCode())
                        {
                            // 400 is reported as wrong credentials; the other codes follow the
                            // same pattern as registration.
                            case 400: //Bad request
                                DisplayError("Incorrect credentials");
                                AnalyticsManager.LogEvent("USER_INPUTFIELD_INVALID_CREDENTIALS");
                                break;
                            case 503:
                                DisplayError("No internet: check your connection");
                                break;
                            default:
                                DisplayError("Something went wrong: please try again later\n" +
                                             "Error : " + APIManager.Instance.LastRequestErrorCode());
                                break;
                        }
                    }
                    // Reached after a failure, after a success without data, or for a response
                    // that neither succeeded nor failed.
                    loadingObject.SetActive(false);
                    pn_Main.SetActive(true);

                });
            }
        }

        /// <summary>
        /// The IDataShower members are empty; Register and Login drive this panel instead.
        /// </summary>
        public void DeleteView()
        {
        }

        public void PopulateView(UIData data, object[] args = null)
        {
        }

        public void PopulateViews(UIData[] data, object[] args = null)
        {
        }

        /// <summary>
        /// Check if the username is long enough and is not taken
        /// </summary>
        /// <param name="value">input value from the inputfield</param>
        int UserNameValidState(string value)
        {
            // Returns 1 for values shorter than two characters, 2 for an exact, case-sensitive
            // match with a listed name, and 0 otherwise. For example, "a" gives 1 and "ab" gives
            // 0.
            List<string> blackList = new List<string>() { "sean", "benjamin", "frank", "mickey", "mojo" };
            if (value.Length < 2)
                return 1;
            return blackList.Contains(value) ? 2 : 0;
        }

    }
}
