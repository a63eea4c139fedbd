/*
 * Wraps a game server's HTTP API in a persistent Unity singleton. Each public request method
 * builds form parameters or a URL suffix and starts a coroutine. The GET and POST helpers send a
 * WWW request to APIBaseURL plus "/" plus the suffix, adding a Bearer Authorization header
 * whenever accessToken is non-empty. They report progress by calling the caller's
 * CallBackResponse<JsonData> callback once per loading state. HandleAPIResponse then parses the
 * body with LitJson, and the public methods turn that JSON into typed callbacks. AuthenticateUser
 * and Login set the shared accessToken, Logout clears it, every request reads it, and lastRequest
 * feeds LastRequestErrorCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.Utils;
using nl.SOLLETIX.Managers;

namespace nl.SOLLETIX.FlippedOut.API
{
    /// <summary>
    /// Only one instance survives scene loads: Awake keeps the first one and destroys any later
    /// copy together with its GameObject.
    /// </summary>
    public class APIManager : SingletonBehaviour<APIManager>
    {
        #region Parameters

        /// <summary>
        /// The base URL of the API
        /// </summary>
        [Header("API Information")]
        [SerializeField]
        protected string APIBaseURL;

        /// <summary>
        /// The content type to send along with api calls.
        /// </summary>
        [SerializeField]
        protected string APIContentType;

        /// <summary>
        /// Access the base API URL
        /// </summary>
        public string APIPrefixURL => APIBaseURL;

        /// <summary>
        /// Client ID given by the server for authorization
        /// </summary>
        [SerializeField]
        protected string clientId;

        /// <summary>
        /// Client Secret given by the server for authorization
        /// </summary>
        [SerializeField]
        protected string clientSecret;

        /// <summary>
        /// Current access token given by the server
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// Determines if the APIManager has tried to initialize
        /// </summary>
        public bool doneTryingToInitialize { get; protected set; }

        /// <summary>
        /// For debugging : log level for API failure.
        /// </summary>
        [Header("Logging levels")]
        [SerializeField]
        protected LoggingLevel APIFailureLogLevel;

        /// <summary>
        /// For debugging : log level for API success.
        /// </summary>
        [SerializeField]
        protected LoggingLevel APISuccessLogLevel;

        public byte[] rawData;

        public bool flag;

        /// <summary>
        /// The last request made to the APIManager
        /// </summary>
        public WWW lastRequest { get; protected set; }

        /// <summary>
        /// The StdKey for making sure we update the correct header in the request.
        /// </summary>
        protected const string stdKeyContentType = "Content-Type";
        #endregion

        #region Initialization

        /// <summary>
        /// Start runs after Awake, so the flag is false before any frame. AuthenticateUser resets
        /// it again each time it is called.
        /// </summary>
        protected virtual void Start()
        {
            doneTryingToInitialize = false;
        }

        /// <inheritdoc />
        protected override void Awake()
        {
            // A non-null Instance means an earlier manager already lives on through
            // DontDestroyOnLoad, so this duplicate removes itself and skips configuration.
            if(SingletonBehaviour<APIManager>.Instance)
            {
                Destroy(gameObject);
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                SingletonBehaviour<APIManager>.Instance = this;
                
                // Only log levels are passed here. The base URL and content type arguments stay
                // null, so the inspector values of APIBaseURL and APIContentType are kept.
                SetAPIManager(apiFailureLoggingLevel:APIFailureLogLevel,apiSuccessLoggingLevel:APISuccessLogLevel);
            }
        }
        #endregion

        #region Headers

        /// <summary>
        /// Produces the same header pair that the request helpers add inline. For a token "abc" the
        /// value is "Bearer abc".
        /// </summary>
        private KeyValuePair<string, string> AuthenticationHeader =>
            new KeyValuePair<string, string>("Authorization", authStart + accessToken);
        #endregion

        #region RequestMethods

        /// <summary>
        /// Authenticate the user in the game.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="callback"></param>
        public void AuthenticateUser(string userName, string password, Action<CallBackResponse<bool>> callback)
        {
            // Callers that poll doneTryingToInitialize wait until this attempt ends. Both the
            // success branch and the failure branch set it back to true.
            doneTryingToInitialize = false;

            // The client id and secret are sent with every authentication, whichever grant is
            // used.
            var parameters = new Dictionary<string, KeyValuePair<string, APITypes>>()
            {
                {"client_id", new KeyValuePair<string, APITypes>(clientId, APITypes.APIString)},
                {"client_secret", new KeyValuePair<string, APITypes>(clientSecret, APITypes.APIString)},
            };
            //Give client credentials or password credentials.
            if (!string.IsNullOrEmpty(userName) || !string.IsNullOrEmpty(password))
            {
                // If either name or password is non-empty, the password grant is used. The
                // grant_type value is the parameterPassword constant, "password". Only when both
                // are empty does the request fall back to client_credentials.
                parameters.Add("grant_type", new KeyValuePair<string, APITypes>(parameterPassword, APITypes.APIString));
                parameters.Add(parameterUser, new KeyValuePair<string, APITypes>(userName, APITypes.APIString));
                parameters.Add(parameterPassword, new KeyValuePair<string, APITypes>(password, APITypes.APIString));
            }
            else
            {
                // Get Token via client credentials
                parameters.Add("grant_type", new KeyValuePair<string, APITypes>("client_credentials", APITypes.APIString));
                
            }
                //Send request
                StartCoroutine(APIManager.Instance.POSTRequest(urlAuth, parameters, response =>
                {
                    // POSTRequest calls this lambda once for every loading state. Intermediate
                    // calls match neither branch and do nothing; only a success that carries data
                    // or a failure acts.
                    if (response.HasSucceeded && response.HasData)
                    {
                        // The token is read from the top-level "access_token" field, whereas Login
                        // reads "data.accessToken". Replace removes any double quotes left around
                        // the text.
                        accessToken = response.Data["access_token"].ToString().Replace("\"", string.Empty);
                        LogExtensions.Log(LoggingLevel.Information, "Received authentication data.", APISuccessLogLevel, null);
                        LogExtensions.Log(LoggingLevel.Information, $"Received Data: {response.Data.ToJson()}", APISuccessLogLevel, null);
                        doneTryingToInitialize = true;
                        // The subclass hook runs after accessToken and the flag are set, and
                        // before the caller's callback.
                        OnAuthenticationSuccess(response);
                        callback(new CallBackResponse<bool>(true));
                        
                    }
                    else if (response.HasFailed)
                    {
                        // A failure also marks the attempt as finished, so pollers stop waiting
                        // even though no token was stored.
                        doneTryingToInitialize = true;
                        OnAuthenticationFailure(response);
                        callback(new CallBackResponse<bool>(LoadingState.Failed, false));
                    }
                }));
            
        }

        /// <summary>
        /// Send username and password to the API
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="callback"></param>
        public void Login(string userName, string password, Action<CallBackResponse<UserInfoData>> callback)
        {
            // Unlike AuthenticateUser, this sends no client id or secret. The grant key is
            // "grantType" and its value is "password".
            var parameters = new Dictionary<string, KeyValuePair<string, APITypes>>()
            {
                {parameterUser, new KeyValuePair<string, APITypes>(userName, APITypes.APIString)},
                {parameterPassword, new KeyValuePair<string, APITypes>(password, APITypes.APIString)},
                {parameterGrant, new KeyValuePair<string, APITypes>(parameterPassword, APITypes.APIString)}
            };

            StartCoroutine(POSTRequest(urlAuth, parameters,
                response =>
                {
                    // The parsed JSON must contain data.gems and data.accessToken. The gems value
                    // is turned back into text with ToJson and parsed as an int, so a numeric 42
                    // becomes "42" and then 42.
                    if (response.HasSucceeded)
                    {
                        var userData = new UserInfoData
                        {
                            b_loggedIn = true,
                            i_gems = int.Parse(response.Data[jsonDataField][jsonGemsField].ToJson()),
                            s_username = userName,
                            s_password = password
                        };
                        // ToJson wraps a JSON string in quotes, so "\"abc\"" becomes "abc" after
                        // Replace removes them.
                        accessToken = response.Data[jsonDataField][jsonAccessTokenField].ToJson()
                            .Replace("\"", string.Empty);
                        // The returned UserInfoData keeps the plain name and password that were
                        // passed in, with b_loggedIn set.
                        callback(new CallBackResponse<UserInfoData>(userData));
                    }
                    else if (response.HasFailed)
                    {
                        callback(new CallBackResponse<UserInfoData>(LoadingState.Failed, null));
                    }
                }));
        }

        /// <summary>
        /// Register the user on the API
        /// </summary>
        /// <param name="userName">new user's name</param>
        /// <param name="password">new user's password</param>
        /// <param name="callback"></param>
        public void RegisterUser(string userName, string password, Action<CallBackResponse<bool>> callback)
        {
            // Registration posts only name and password to "users". No token is stored, so the
            // caller must log in afterwards.
            var parameters = new Dictionary<string, KeyValuePair<string, APITypes>>
            {
                {parameterUser, new KeyValuePair<string, APITypes>(userName, APITypes.APIString)},
                {parameterPassword, new KeyValuePair<string, APITypes>(password, APITypes.APIString)}
            };

            StartCoroutine(POSTRequest(urlUsers, parameters, response =>
            {
                // Success only reports true. Nothing from the response body is read.
                if (response.HasSucceeded) callback(new CallBackResponse<bool>(true));
                else if (response.HasFailed)
                {
                    Debug.LogError($"Error during Registration for username: {userName}");
                    callback(new CallBackResponse<bool>(LoadingState.Failed, false));
                }
            }));
        }
        
        /// <summary>
        /// Request Headers sorted by the page number and search parameters
        /// </summary>
        /// <param name="levelPage"></param>
        /// <param name="levelSortType"></param>
        /// <param name="parameters"></param>
        /// <param name="callback"></param>
        public void RequestHeaders(int levelPage, int levelSortType, string[] parameters,
            Action<CallBackResponse<LevelInfoData[]>> callback)
        {
            // Builds the listing query, each search term escaped. Page 2, search terms
            // {"red","car"} and sort type 1 give "levels?page=2&search=red%20car&sort=1". An empty
            // array still sends "&search=" with no value.
            var urlParameters = urlLevelHeaders + levelPage + urlSearch;
            for(int i = 0; i < parameters.Length; i++){
                urlParameters += WWW.EscapeURL(parameters[i]);
                // The separator is appended between terms only, so no trailing "%20" follows the
                // last term.
                if(i != parameters.Length - 1){
                    urlParameters += urlSearchSeparator;
                }
            }

            // The sort type is appended as the last query value when the request is started below.
            urlParameters += urlSort;

            StartCoroutine(
                GETRequest(urlParameters + levelSortType,
                    response =>
                    {
                        if (response.HasSucceeded)
                        {
                            // Each element of the "data" array is serialised back to JSON text and
                            // parsed by LevelInfoData.FromJSON. An empty array yields an empty
                            // result array rather than null.
                            var levelsInfo = new List<LevelInfoData>();
                            for (int i = 0; i < response.Data[jsonDataField].Count; i++)
                            {

                                LevelInfoData infoData = LevelInfoData.FromJSON(response.Data[jsonDataField][i].ToJson());
                                levelsInfo.Add(infoData);
                            }

                            callback(new CallBackResponse<LevelInfoData[]>(levelsInfo.ToArray()));
                        }

                        // On failure the log lists the page, the sort type and every raw search
                        // term. The callback then receives a Failed state with a null array.
                        if (response.HasFailed)
                        {
                            string s_log =
                                "Error while Requesting headers. Parameters: Page " + levelPage + "  SortType " +
                                levelSortType;
                            if (parameters.Length > 0) s_log += ". Other Parameters:";
                            foreach (var parameter in parameters)
                            {
                                s_log += " " + parameter;
                            }
                            Debug.LogError(s_log);
                            callback(new CallBackResponse<LevelInfoData[]>(LoadingState.Failed, null));
                        }
                    }));
        }

        /// <summary>
        /// Request the Highscores from the API for a certain level and page
        /// </summary>
        /// <param name="levelID"></param>
        /// <param name="pageNumber"></param>
        /// <param name="callback"></param>
        public void RequestHighscores(string levelID, int pageNumber, Action<CallBackResponse<HighscoreData[]>> callback)
        {
            // For example, levelID "abc" and page 3 give "levels/abc/highscores?page=3".
            var urlParameters = urlLevel + levelID + urlHighscorePage + pageNumber;
            StartCoroutine(
                GETRequest(urlParameters,
                    response =>
                    {
                        if (response.HasSucceeded)
                        {
                            // This uses the same per-element mapping as RequestHeaders, reading
                            // the "data" array into HighscoreData values.
                            var highscoreInfo = new List<HighscoreData>();
                            for (int i = 0; i < response.Data[jsonDataField].Count; i++)
                            {

                                HighscoreData infoData = HighscoreData.FromJSON(response.Data[jsonDataField][i].ToJson());
                                highscoreInfo.Add(infoData);
                            }

                            callback(new CallBackResponse<HighscoreData[]>(highscoreInfo.ToArray()));
                        }

                        if (response.HasFailed)
                        {
                            Debug.LogError($"Error requesting Highscores for level {levelID} page {pageNumber}");
                            callback(new CallBackResponse<HighscoreData[]>(LoadingState.Failed, null));
                        }
                    }));
        }

        /// <summary>
        /// Request LevelData from the API
        /// </summary>
        /// <param name="levelID"></param>
        /// <param name="callback"></param>
        public void RequestLevelData(string levelID, Action<CallBackResponse<LevelData>> callback)
        {
            // "abc" gives "levels/abc". The whole response object, not its "data" field, is handed
            // to LevelData.FromJSON.
            var urlParameters = urlLevel + levelID;
            StartCoroutine(GETRequest(urlParameters, response =>
            {
                if(response.HasSucceeded)
                    callback(new CallBackResponse<LevelData>(LevelData.FromJSON(response.Data.ToJson())));
                if (response.HasFailed)
                {
                    Debug.LogError($"Error requesting LevelData for level {levelID}");
                    callback(new CallBackResponse<LevelData>(LoadingState.Failed, null));
                }
            }));
        }

        /// <summary>
        /// Push a new LevelLike for the current level back to the API
        /// </summary>
        /// <param name="isLiked">new like state</param>
        /// <param name="callback"></param>
        public void PushLevelLike(bool isLiked, Action<CallBackResponse<bool>> callback)
        {
            // bool.ToString gives "True" or "False" with a capital first letter, and that text is
            // sent as a string field.
            var parameters = new Dictionary<string, KeyValuePair<string, APITypes>>
            {
                {parameterIsLiked, new KeyValuePair<string, APITypes>(isLiked.ToString(), APITypes.APIString)},
            };
            
            // The target "levels/update/<id>" is read from CurrentUserInfo.currentLevelID when the
            // call is made, not when the response arrives.
            StartCoroutine(POSTRequest($"{urlLevel}{urlUpdate}{CurrentUserInfo.currentLevelID}", parameters, response =>
            {
                // Failure is reported through the same constructor as success, with false, and not
                // through a Failed state as in PushLevelCompletionTime.
                if(response.HasSucceeded)
                    callback(new CallBackResponse<bool>(true));
                else if (response.HasFailed)
                    callback(new CallBackResponse<bool>(false));
            }));
        }

        /// <summary>
        /// Push a new hasCompleted state for the current level back to the API
        /// </summary>
        /// <param name="hasCompleted">new state</param>
        /// <param name="callback"></param>
        public void PushLevelCompletion(bool hasCompleted, Action<CallBackResponse<bool>> callback)
        {
            // This mirrors PushLevelLike, posting hasCompleted as "True" or "False" to the same
            // update URL.
            var parameters = new Dictionary<string, KeyValuePair<string, APITypes>>
            {
                {parameterHasCompleted, new KeyValuePair<string, APITypes>(hasCompleted.ToString(), APITypes.APIString)},
            };

            StartCoroutine(POSTRequest($"{urlLevel}{urlUpdate}{CurrentUserInfo.currentLevelID}", parameters, response =>
            {
                // As in PushLevelLike, failure passes false without a Failed loading state.
                if (response.HasSucceeded)
                    callback(new CallBackResponse<bool>(true));
                else if (response.HasFailed)
                    callback(new CallBackResponse<bool>(false));
            }));
        }

        /// <summary>
        /// Push a new completion time for the current level back to the API
        /// </summary>
        /// <param name="completionTime">The new completion time</param>
        /// <param name="callback"></param>
        public void PushLevelCompletionTime(double completionTime, Action<CallBackResponse<bool>> callback)
        {
            // The cast truncates toward zero, so 12.9 seconds is sent as "12". It is marked
            // APIInteger, so GetWWWFormFor parses it back to an int. The userId field carries the
            // username, so CurrentUserInfo.user must be set before the call.
            var parameters = new Dictionary<string, KeyValuePair<string, APITypes>>
            {
                {parameterCompletionTime, new KeyValuePair<string, APITypes>(((int)completionTime).ToString(), APITypes.APIInteger)},
                {parameterUserID, new KeyValuePair<string, APITypes>(CurrentUserInfo.user.s_username, APITypes.APIString)}
            };

            StartCoroutine(POSTRequest($"{urlLevel}{urlUpdate}{CurrentUserInfo.currentLevelID}", parameters, response =>
            {
                if (response.HasSucceeded)
                    callback(new CallBackResponse<bool>(true));
                else if (response.HasFailed)
                {
                    // N1 logs the untruncated time with one decimal, for example 12.9, even though
                    // 12 was sent.
                    Debug.LogError($"Error pushing Level Complete for level {CurrentUserInfo.currentLevelID} with a Time of {completionTime:N1}");
                    callback(new CallBackResponse<bool>(LoadingState.Failed, false));
                }
            }));
        }

        /// <summary>
        /// The level is serialised to JSON, encoded as UTF-8 and posted as the raw body to "levels"
        /// with an application/json content type. The form-encoding path is not used here.
        /// </summary>
        public void PushLevel(LevelData level, Action<CallBackResponse<bool>> callback)
        {
            var jsonData = level.ToJSON();
            StartCoroutine(POSTRequestRaw(urlLevelRaw, Encoding.UTF8.GetBytes(jsonData), new Dictionary<string, string>(), applicationTypeJSON, response =>
                    {
                        if(response.HasSucceeded)
                            callback(new CallBackResponse<bool>(true));
                        else if (response.HasFailed)
                        {
                            // The level is serialised a second time just to put its JSON into the
                            // error log.
                            Debug.LogError($"Error Uploading level. Data: {level.ToJSON()}");
                            callback(new CallBackResponse<bool>(LoadingState.Failed, false));
                        }
                    }));
        }
        
        /// <summary>
        /// This forwards only the final outcome of PushLevel. PushLevel itself only calls its
        /// callback on success or failure, so the caller never sees intermediate states.
        /// </summary>
        public void UploadLevel(LevelData level, Action<CallBackResponse<bool>> callback)
        {
            PushLevel(level, response =>
            {
                if (response.HasSucceeded)
                    callback(new CallBackResponse<bool>(true));
                else if (response.HasFailed)
                    callback(new CallBackResponse<bool>(LoadingState.Failed, false));
            });
        }
        
        #endregion

        #region VirtualMethods    

        /// <summary>
        /// This is an empty hook for subclasses. AuthenticateUser calls it after storing the token
        /// and before calling the caller's callback.
        /// </summary>
        protected virtual void OnAuthenticationSuccess(CallBackResponse<JsonData> a_response)
        {
        }

        /// <summary>
        /// This is an empty hook for subclasses, called on an authentication failure before the
        /// caller receives false.
        /// </summary>
        protected virtual void OnAuthenticationFailure(CallBackResponse<JsonData> a_response)
        {
        }

        #endregion

        #region Config

        /// <summary>
        /// Set the value required to manage the API
        /// </summary>
        /// <param name="apiBaseUrl">the api base url</param>
        /// <param name="apiContentType">the api content type</param>
        /// <param name="apiFailureLoggingLevel">the logging level for the failure of an api call</param>
        /// <param name="apiSuccessLoggingLevel">the logging level for the success of an api call</param>
        public void SetAPIManager(string apiBaseUrl = null, string apiContentType = null, LoggingLevel apiFailureLoggingLevel = LoggingLevel.Trace, LoggingLevel apiSuccessLoggingLevel = LoggingLevel.Trace)
        {
            // A null argument leaves the current value unchanged.
            if(apiBaseUrl != null) APIBaseURL = apiBaseUrl;
            if(apiContentType != null) APIContentType = apiContentType;

            // Log levels are always overwritten, and default to Trace when no value is passed.
            APIFailureLogLevel = apiFailureLoggingLevel;
            APISuccessLogLevel = apiSuccessLoggingLevel;
        }

        #endregion

        #region RequestHelpers

        /// <summary>
        /// A fresh header dictionary is passed each time, because the overload below adds
        /// Authorization to it.
        /// </summary>
        private IEnumerator GETRequest(string URLSuffix, Action<CallBackResponse<JsonData>> callback)
        {
            // In a Unity coroutine, yielding a nested IEnumerator runs it to completion before
            // this one continues.
            yield return GETRequest(URLSuffix, new Dictionary<string, string>(), callback);
        }

        private IEnumerator GETRequest(string URLSuffix, Dictionary<string, string> headers, Action<CallBackResponse<JsonData>> callback)
        {
            // With no token, the request goes out without authorization.
            if(!string.IsNullOrEmpty(accessToken))
                headers.Add("Authorization", authStart + accessToken);
            // Passing null post data makes WWW issue a GET. For example, a base "api" and suffix
            // "levels/abc" become "api/levels/abc".
            var wwwRequest = new WWW($"{APIBaseURL}/{URLSuffix}", null, headers);

            // The GET path reports only Wait before sending, with no Start or ParsingData.
            // lastRequest is set later, in HandleAPIResponse.
            callback(new CallBackResponse<JsonData>(LoadingState.Wait));

            // Wait for the request to finish
            yield return wwwRequest;

            HandleAPIResponse(APIMethods.GET, URLSuffix, wwwRequest, callback);
        }

        /// <summary>
        /// The one-line overload creates an empty startHeaders dictionary for the full overload.
        /// </summary>
        private IEnumerator POSTRequest(string URLSuffix, Dictionary<string, KeyValuePair<string, APITypes>> parameters, Action<CallBackResponse<JsonData>> callback)
        {
            yield return POSTRequest(URLSuffix, parameters, new Dictionary<string, string>(), callback);
        }

        private IEnumerator POSTRequest(string URLSuffix, Dictionary<string, KeyValuePair<string, APITypes>> parameters, Dictionary<string,string> startHeaders, Action<CallBackResponse<JsonData>> callback)
        {
            // The callback sees Start, then ParsingData, then Wait, then the states from
            // HandleAPIResponse, or it sees Failed straight after Start.
            callback(new CallBackResponse<JsonData>(LoadingState.Start));

            LogExtensions.Log(LoggingLevel.Information, $"Parsing input parameters for {APIMethods.POST} request on URL {URLSuffix}", APISuccessLogLevel, null);

            // parse parameter
            var postData = GetWWWFormFor(parameters);

            // A null form, from unset configuration or an integer that fails to parse, or an empty
            // form body, ends in Failed without sending anything.
            if (postData != null && postData.data.Length > 0)
            {
                callback(new CallBackResponse<JsonData>(LoadingState.ParsingData));

                LogExtensions.Log(LoggingLevel.Information, $"Parsing of input parameters succeed for {APIMethods.POST} request on URL {URLSuffix}", APISuccessLogLevel, null);

                // get data bytes from the POST form
                var dataBytes = postData.data;

                // get or create header
                var headers = postData.headers;
                // WWWForm fills in its own Content-Type. That value is replaced with the
                // configured APIContentType.
                headers[stdKeyContentType] = APIContentType;
                
                // add the authorization header
                if (!string.IsNullOrEmpty(accessToken)) 
                    headers.Add("Authorization", authStart + accessToken);
                
                // Create and send request
                var wwwRequest = new WWW($"{APIBaseURL}/{URLSuffix}", dataBytes, headers);

                callback(new CallBackResponse<JsonData>(LoadingState.Wait));

                LogExtensions.Log(LoggingLevel.Information, $"Requesting API with {APIMethods.POST} request on URL {URLSuffix}", APISuccessLogLevel, null);

                // lastRequest is set before waiting, so LastRequestErrorCode called while the
                // request is in flight sees this request.
                lastRequest = wwwRequest;
                
                // Wait for the request to finish
                yield return wwwRequest;
                
                HandleAPIResponse(APIMethods.POST, URLSuffix, wwwRequest, callback);
            }
            else
            {
                LogExtensions.Log(LoggingLevel.Error, $"API method {APIMethods.POST}, parameters building for method {URLSuffix} failed because there was no parameters", APIFailureLogLevel, null);

                callback(new CallBackResponse<JsonData>(LoadingState.Failed));
            }
        }

        /// <summary>
        /// The raw variant sends the given bytes as the body. Unlike the form path, it does not
        /// check APIBaseURL or APIContentType.
        /// </summary>
        private IEnumerator POSTRequestRaw(string URLSuffix, byte[] payload, Dictionary<string,string> startHeaders, string contentType, Action<CallBackResponse<JsonData>> callback)
        {
            callback(new CallBackResponse<JsonData>(LoadingState.Start));

            LogExtensions.Log(LoggingLevel.Information, $"Parsing input parameters for {APIMethods.POST} request on URL {URLSuffix}", APISuccessLogLevel, null);

            // Make sure there is data to parse
            if (payload != null && payload.Length > 0)
            {
                callback(new CallBackResponse<JsonData>(LoadingState.ParsingData));

                LogExtensions.Log(LoggingLevel.Information, $"Parsing of input parameters succeed for {APIMethods.POST} request on URL {URLSuffix}", APISuccessLogLevel, null);

                // get or create header
                var headers = startHeaders;
                // The Content-Type key is created first so the assignment below always updates one
                // entry. This modifies the caller's dictionary.
                if (!headers.ContainsKey(stdKeyContentType))
                    headers.Add(stdKeyContentType, string.Empty);
                
                // An empty contentType falls back to APIContentType. PushLevel passes
                // "application/json".
                headers[stdKeyContentType] = string.IsNullOrEmpty(contentType) ? APIContentType : contentType;
                if (!string.IsNullOrEmpty(accessToken)) 
                    headers.Add("Authorization", authStart + accessToken);
                
                // Create and send request
                var wwwRequest = new WWW($"{APIBaseURL}/{URLSuffix}", payload, headers);

                // From here on, the raw path reports the same states and records lastRequest the
                // same way as the form POST.
                callback(new CallBackResponse<JsonData>(LoadingState.Wait));

                LogExtensions.Log(LoggingLevel.Information, $"Requesting API with {APIMethods.POST} request on URL {URLSuffix}", APISuccessLogLevel, null);

                lastRequest = wwwRequest;
                
                // Wait for the request to finish
                yield return wwwRequest;

                HandleAPIResponse(APIMethods.POST, URLSuffix, wwwRequest, callback);
            }
            else
            {
                LogExtensions.Log(LoggingLevel.Error, $"API method {APIMethods.POST}, parameters building for method {URLSuffix} failed because there was no parameters", APIFailureLogLevel, null);

                callback(new CallBackResponse<JsonData>(LoadingState.Failed));
            }
        }

        /// <summary>
        /// Get an error code from the last request on the API.
        /// </summary>
        /// <returns>the error code from the last request.</returns>
        public int LastRequestErrorCode()
        {
            // lastRequest starts null and is only set by a request that was sent; without one
            // the code is -1.
            var request = lastRequest;
            // -1 is returned when there are no response headers to inspect.
            int errorCode = -1;
            // Error as precise as possible.
            if (request != null && request.responseHeaders != null)
            {
                // && binds tighter than ||. An unreachable network therefore returns 503 on its
                // own. Otherwise 503 needs both zero response headers and an error mentioning a
                // host that could not be resolved.
                if (request.responseHeaders.Count.Equals(0) && request.error != string.Empty && request.error.Contains("Cannot resolve destination host") || Application.internetReachability == NetworkReachability.NotReachable)
                {
                    return 503;
                }


                // Unity stores the HTTP status line under the "STATUS" key, for example "HTTP/1.1
                // 404 Not Found", which ParseResponseCode turns into 404.
                if (!request.responseHeaders.ContainsKey("STATUS"))
                {
                    Debug.LogError("response headers has no STATUS.");
                }
                else
                {
                    errorCode = ParseResponseCode(request.responseHeaders["STATUS"]);
                }


            }
            else
            {
                Debug.LogError("no response headers.");
            }

            return errorCode;
        }

        #endregion

        #region RequestImplementations

        /// <summary>
        /// Logout clears the user and token, blanks the saved PlayerPrefs credentials and sets
        /// Time.timeScale back to 1 in case the game was paused. It then loads the Home scene and
        /// logs analytics events.
        /// </summary>
        public void Logout()
        {
            if(CurrentUserInfo.user!=null)
                CurrentUserInfo.user.b_loggedIn = false;
            // The old user is flagged as logged out before the reference is dropped, so any other
            // holder of that object sees b_loggedIn as false.
            CurrentUserInfo.user = null;
            accessToken = null;
            PlayerPrefs.SetString("Username", string.Empty);
            PlayerPrefs.SetString("Password", string.Empty);
            Time.timeScale = 1;
            SingletonBehaviour<SceneLoader>.Instance.LoadScene("Home");
            AnalyticsManager.LogScreenChange("Login", "Home");
            AnalyticsManager.LogEvent("USER_LOGOUT");
        }
        #endregion

        #region Profiling

        /// <summary>
        /// Both GET and POST end here. An empty error leads to JSON parsing. Otherwise the callback
        /// gets Failed and the server body is not read.
        /// </summary>
        private void HandleAPIResponse(APIMethods apiMethod, string URLSuffix, WWW wwwRequest, Action<CallBackResponse<JsonData>> callback)
        {
            // Set again here so GET requests, which do not set lastRequest earlier, are also
            // recorded.
            lastRequest = wwwRequest;
            if (string.IsNullOrEmpty(wwwRequest.error))
            {
                #region Parsing JSON Object

                callback(new CallBackResponse<JsonData>(LoadingState.ParsingResult));

                LogExtensions.Log(LoggingLevel.Information, $"Parsing output response from the API for the {apiMethod} request on URL {URLSuffix}", APISuccessLogLevel, null);
                try
                {
                    // Every response header is joined into one log entry at the success log level.
                    string headers = "Response Headers:";
                    foreach (var responseHeader in wwwRequest.responseHeaders)
                    {
                        headers += $"\nHeader: {responseHeader.Key}; value: {responseHeader.Value}";
                    }
                    LogExtensions.Log(LoggingLevel.Information, headers, APISuccessLogLevel, null);
                    // JsonMapper.ToObject throws on text that is not valid JSON. The catch below
                    // turns that into ErrorParsingResult rather than Failed.
                    var response = JsonMapper.ToObject(wwwRequest.text);

                    LogExtensions.Log(LoggingLevel.Information, $"Parsing of the output response from the API for the {apiMethod} request on URL {URLSuffix} succeed, request finished\nResponse:\n {response.ToJson()}",
                                      APISuccessLogLevel, null);

                    // Completed is the only state that carries parsed data.
                    callback(new CallBackResponse<JsonData>(LoadingState.Completed, response));
                }
                catch (Exception exception)
                {
                    LogExtensions.Log(LoggingLevel.Error, $"API method {apiMethod}, response parsing for method {URLSuffix} failed with the following error message:" +
                                                          $"{Environment.NewLine}{exception.Message}\nWWW text: {wwwRequest.text}", APIFailureLogLevel, null);

                    callback(new CallBackResponse<JsonData>(LoadingState.ErrorParsingResult));
                }

                #endregion
            }
            else
            {
                LogExtensions.Log(LoggingLevel.Error, $"API method {apiMethod}, request for method {URLSuffix} failed with the following error message:{Environment.NewLine}{wwwRequest.error}",
                                  APIFailureLogLevel, null);

                callback(new CallBackResponse<JsonData>(LoadingState.Failed));
            }
        }

        #endregion

        #region ParameterHelper

        /// <summary>
        /// The form is built only when the configuration is complete. It returns null for an unset
        /// base URL or content type, or for an APIInteger value that int.Parse rejects, such as
        /// "12.5". A null dictionary gives an empty form.
        /// </summary>
        private WWWForm GetWWWFormFor(Dictionary<string, KeyValuePair<string, APITypes>> parameters)
        {
            // force integrity
            if (string.IsNullOrEmpty(APIBaseURL))
            {
                LogExtensions.Log(LoggingLevel.Error, "Your API base URL is not set", APIFailureLogLevel, null);

                return null;
            }

            if (string.IsNullOrEmpty(APIContentType))
            {
                LogExtensions.Log(LoggingLevel.Error, "Your API content type is not set", APIFailureLogLevel, null);

                return null;
            }

            if (parameters == null) parameters = new Dictionary<string, KeyValuePair<string, APITypes>>();

            var form = new WWWForm();
            foreach (var parameter in parameters)
            {
                // Each entry's Value.Key holds the text to send and Value.Value holds its declared
                // type.
                if (parameter.Value.Value.Equals(APITypes.APIInteger))
                {
                    try
                    {
                        // Integer fields are added through the int overload of AddField, so the
                        // value is validated before the request is built.
                        form.AddField(parameter.Key, int.Parse(parameter.Value.Key));
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    form.AddField(parameter.Key, parameter.Value.Key);
                }
            }

            return form;
        }

        #endregion

        #region ResponseParsing

        /// <summary>
        /// The status line is split on spaces and the second part is parsed. For example, "HTTP/1.1
        /// 200 OK" splits into "HTTP/1.1", "200" and "OK", which gives 200.
        /// </summary>
        private int ParseResponseCode(string statusLine)
        {
            const Int32 invalidStatusCode = 0;

            var statusCode = invalidStatusCode;

            var components = statusLine.Split(' ');

            // The line must have at least two space-separated parts; the reason phrase may be
            // missing, as in "HTTP/1.1 200".
            if (components.Length < 2)
            {
                Debug.LogError("invalid response status: " + statusLine);
            }
            else if (int.TryParse(components[1], out statusCode) == false)
            {
                Debug.LogError("invalid response code: " + components[1]);
            }

            return statusCode;
        }

        #endregion

        #region URLValues
        
        /// <summary>
        /// These suffixes are appended after APIBaseURL and "/", and page or id values are
        /// concatenated straight after them.
        /// </summary>
        private const string urlLevelHeaders = "levels?page=";
        private const string urlLevel = "levels/";
        private const string urlLevelRaw = "levels";
        private const string urlUsers = "users";
        private const string urlAuth = "auth";
        private const string urlUpdate = "update/";
        private const string urlSearch = "&search=";
        private const string urlSort = "&sort=";
        private const string urlSearchSeparator = "%20";
        private const string urlHighscorePage = "/highscores?page=";

        #endregion
        
        #region JsonFieldValues

        /// <summary>
        /// Login reads the token and gem count from the "data" object. Listing and highscore calls
        /// read their arrays from the same field.
        /// </summary>
        private const string jsonDataField = "data";
        private const string jsonAccessTokenField = "accessToken";
        private const string jsonGemsField = "gems";

        #endregion

        #region ParameterFieldValues

        /// <summary>
        /// These are the form field names the server expects. "password" also serves as the grant
        /// type value.
        /// </summary>
        private const string parameterUser = "username";
        private const string parameterGrant = "grantType";
        private const string parameterUserID = "userId";
        private const string parameterCompletionTime = "completionTime";
        private const string parameterHasCompleted = "hasCompleted";
        private const string parameterIsLiked = "isLiked";
        private const string parameterPassword = "password";

        #endregion

        #region MiscValues

        /// <summary>
        /// This is the content type given to POSTRequestRaw by PushLevel.
        /// </summary>
        private const string applicationTypeJSON = @"application/json";
        /// <summary>
        /// The trailing space separates the scheme from the token in every Authorization header.
        /// </summary>
        private const string authStart = "Bearer ";

        #endregion
    }
}
