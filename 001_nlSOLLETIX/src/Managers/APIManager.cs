using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.Utils.Enums;
using LitJson;
using UnityEngine;

namespace nl.SOLLETIX.Managers
{
    /// <summary>
    /// Singleton responsible for the API Calls
    /// </summary>
    public class APIManager : SingletonBehaviour<APIManager>
    {
        #region Constants
        /// <summary>
        /// This header key gets overwritten on every POST with the inspector or SetAPIManager
        /// content type.
        /// </summary>
        private const string stdKeyContentType = "Content-Type";
        #endregion

        #region Inspector Fields

        [Header("API Information")]
        [SerializeField]
        private string APIBaseURL;
        [SerializeField] 
        private string APIContentType;

        [Header("Logging levels")]
        [SerializeField]
        private LoggingLevel APIFailureLogLevel = LoggingLevel.Error;
        [SerializeField]
        private LoggingLevel APISuccessLogLevel;
        #endregion

        #region Public Properties
        public string APIPrefixURL { get { return APIBaseURL; } }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the APIManager attributes, to prevent setting through inspector
        /// </summary>
        /// <param name="apiBaseUrl">The base url</param>
        /// <param name="apiContentType">The content type</param>
        /// <param name="apiFailureLoggingLevel">The logging level for failures</param>
        /// <param name="apiSuccessLoggingLevel">The logging level for all other statements in the API</param>
        public void SetAPIManager(string apiBaseUrl = null, string apiContentType = null, LoggingLevel apiFailureLoggingLevel = LoggingLevel.Error, LoggingLevel apiSuccessLoggingLevel = LoggingLevel.Verbose)
        {
            if (apiBaseUrl != null)
            {
                APIBaseURL = apiBaseUrl;
            }

            if (apiContentType != null)
            {
                APIContentType = apiContentType;
            }

            // Both log levels always take the passed values. The defaults Error and Verbose
            // replace the inspector settings unless other values are given.
            if (!APIFailureLogLevel.Equals(apiFailureLoggingLevel))
            {
                APIFailureLogLevel = apiFailureLoggingLevel;
            }

            if (!APISuccessLogLevel.Equals(apiSuccessLoggingLevel))
            {
                APISuccessLogLevel = apiSuccessLoggingLevel;
            }
        }

        /// <summary>
        /// GET the API to URLPrefix + URLSuffix
        /// </summary>
        /// <param name="URLSuffix">The URL suffix of this action</param>
        /// <param name="callback">The callback to send the response if it exists</param>
        public System.Collections.IEnumerator GETRequest(string URLSuffix, Action<CallBackResponse<JsonData>> callback)
        {
            WWW wwwRequest = new WWW(string.Format("{0}/{1}", APIBaseURL, URLSuffix));
            // RequestingAPI is reported before the yield, so the callback runs synchronously once
            // the coroutine starts.
            callback(new CallBackResponse<JsonData>(LoadingState.RequestingAPI));
            yield return wwwRequest;
            HandleAPIResponse(APIMethods.GET, URLSuffix, wwwRequest, callback);
            wwwRequest.Dispose();
        }

        /// <summary>
        /// POST the API to URLPrefix + URLSuffix
        /// </summary>
        /// <param name="URLSuffix">The URL suffix of this action</param>
        /// <param name="parameters">The parameters wrapped in a Dictionary, where the KeyValuePair consists of a KeyValuePair pair and APIType which the API must deal with</param>
        /// <param name="callback">The callback to send the response if it exists</param>
        public System.Collections.IEnumerator POSTRequest(string URLSuffix, Dictionary<string, KeyValuePair<string, APITypes>> parameters, Action<CallBackResponse<JsonData>> callback)
        {
            // Callers always receive Idle first. After that comes Parsing and RequestingAPI, then
            // a final state: Finished, ParsingError, RequestError or Error.
            callback(new CallBackResponse<JsonData>(LoadingState.Idle));

            (LoggingLevel.Verbose).Log(string.Format("Parsing input parameters for {0} request on URL {1}", APIMethods.POST, URLSuffix), APISuccessLogLevel);

            WWWForm requestForm = GetWWWFormFor(parameters);

            // A null form means the base URL or content type was missing, or an INT value failed
            // to parse. Empty form data means there were no parameters, and that is reported as
            // Error too.
            if (requestForm != null && requestForm.data.Length > 0)
            {
                callback(new CallBackResponse<JsonData>(LoadingState.Parsing));
                (LoggingLevel.Verbose).Log(string.Format("Parsing of input parameters succeed for {0} request on URL {1}", APIMethods.POST, URLSuffix), APISuccessLogLevel);

                byte[] rawRequestForm = requestForm.data;
                Dictionary<string, string> requestHeaders = requestForm.headers;
                // The form's own header dictionary is changed in place to force the configured
                // content type.
                requestHeaders[stdKeyContentType] = APIContentType;

                WWW wwwRequest = new WWW(string.Format("{0}/{1}", APIBaseURL, URLSuffix), rawRequestForm, requestHeaders);
                callback(new CallBackResponse<JsonData>(LoadingState.RequestingAPI));
                (LoggingLevel.Verbose).Log(string.Format("Requesting API with {0} request on URL {1}", APIMethods.POST, URLSuffix), APISuccessLogLevel);

                yield return wwwRequest;
                HandleAPIResponse(APIMethods.POST, URLSuffix, wwwRequest, callback);
                wwwRequest.Dispose();
            }
            else
            {
                (LoggingLevel.Error).Log(string.Format("API method {0}, parameters building for method {1} failed because there was no parameters", APIMethods.POST, URLSuffix), APIFailureLogLevel);
                callback(new CallBackResponse<JsonData>(LoadingState.Error));
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handles the API response
        /// </summary>
        /// <param name="apiMethod">The API method which was used for this request</param>
        /// <param name="URLSuffix">The URLSuffix</param>
        /// <param name="wwwRequest">The www request from which to get the response</param>
        /// <param name="callback">The callback to send the response if it exists</param>
        private void HandleAPIResponse(APIMethods apiMethod, string URLSuffix, WWW wwwRequest, Action<CallBackResponse<JsonData>> callback)
        {
            // An empty error string counts as success, and only then is the body parsed as JSON.
            if (string.IsNullOrEmpty(wwwRequest.error))
            {
                callback(new CallBackResponse<JsonData>(LoadingState.Processing));
                (LoggingLevel.Verbose).Log(string.Format("Parsing output response from the API for the {0} request on URL {1}", apiMethod, URLSuffix), APISuccessLogLevel);

                try
                {
                    // Any exception from LitJson, including on an empty body, is caught and
                    // reported as ParsingError rather than thrown.
                    JsonData response = JsonMapper.ToObject(wwwRequest.text);
                    (LoggingLevel.Verbose).Log(string.Format("Parsing of the output response from the API for the {0} request on URL {1} succeed, request finished", apiMethod, URLSuffix), APISuccessLogLevel);
                    callback(new CallBackResponse<JsonData>(LoadingState.Finished, response));
                }
                catch (Exception e)
                {
                    (LoggingLevel.Error).Log(string.Format("API method {0}, response parsing for method {1} failed with the following error message:{2}{3}", apiMethod, URLSuffix, Environment.NewLine, e.Message), APIFailureLogLevel);
                    callback(new CallBackResponse<JsonData>(LoadingState.ParsingError));
                }
            }
            else
            {
                (LoggingLevel.Error).Log(string.Format("API method {0}, request for method {1} failed with the following error message:{2}{3}", apiMethod, URLSuffix, Environment.NewLine, wwwRequest.error), APIFailureLogLevel);
                callback(new CallBackResponse<JsonData>(LoadingState.RequestError));
            }
        }

        /// <summary>
        /// Build a WWWForm from parameters
        /// </summary>
        /// <param name="parameters">The parameters wrapped in a Dictionary, where the KeyValuePair consists of a KeyValuePair pair and APIType which the API must deal with</param>
        /// <returns>Returns the build WWWForm or null if error occurs</returns>
        private WWWForm GetWWWFormFor(Dictionary<string, KeyValuePair<string, APITypes>> parameters)
        {
            // These configuration checks live here so that POSTRequest treats a missing base URL
            // or content type as a build failure. GETRequest skips them.
            if (string.IsNullOrEmpty(APIBaseURL))
            {
                (LoggingLevel.Error).Log("Your API base URL is not set", APIFailureLogLevel);
                return null;
            }

            if (string.IsNullOrEmpty(APIContentType))
            {
                (LoggingLevel.Error).Log("Your API content type is not set", APIFailureLogLevel);
                return null;
            }
            
            if (parameters == null)
            {
                // A null dictionary becomes empty, so the form ends up with no data and
                // POSTRequest rejects it.
                parameters = new Dictionary<string, KeyValuePair<string, APITypes>>();
            }

            WWWForm wwwForm = new WWWForm();

            foreach (KeyValuePair<string, KeyValuePair<string, APITypes>> param in parameters)
            {
                // INT values are parsed so the field is sent as an integer. For example, "42"
                // gives 42, while "4.2" or "abc" throws.
                if (param.Value.Value.Equals(APITypes.INT))
                {
                    try
                    {
                        wwwForm.AddField(param.Key, int.Parse(param.Value.Key));
                    }
                    catch (Exception e)
                    {
                        // A single unparsable INT value drops the whole form instead of skipping
                        // that field.
                        (LoggingLevel.Error).Log(string.Format("Parameter {0} is not an integer:{1}{2}", param.Key, Environment.NewLine, e.Message), APIFailureLogLevel);
                        return null;
                    }
                }
                else
                {
                    wwwForm.AddField(param.Key, param.Value.Key);
                }
            }

            return wwwForm;
        }
        #endregion
    }
}
