using nl.SOLLETIX.Utils;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.Utils.Enums;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.Managers
{
    public class ShareManager : MonoBehaviour
    {
        #region Inspector Variables
        /// <summary>
        /// appID of the application among the iOSAppStore
        /// </summary>
        [SerializeField]
        private string iOSAppID;
        /// <summary>
        /// The ceiling of logging
        /// </summary>
        [SerializeField]
        private LoggingLevel LogLevel;
        /// <summary>
        /// The image component for for the flash-screen
        /// </summary>
        [SerializeField]
        private Image ScreenshotFlash;
        /// <summary>
        /// The camera to capture the screenes
        /// </summary>
        [SerializeField]
        private Camera ScreenshotCamera;
        #endregion

        #region Variables
        /// <summary>
        /// Folder to store the screenshots
        /// </summary>
        private const string screenshotFolder = "/Screenshots/";
        /// <summary>
        /// Flag that indicates whether the falsh-screen is active or not
        /// </summary>
        private bool flashActive;
        #endregion

        #region Methods
        /// <summary>
        /// Shares the application (url) 📱
        /// </summary>
        public virtual void ShareApplication() => NativeShare.ShareText("Try out this application !", SingletonBehaviour<AppInfos>.Instance.GetStoreURL(iOSAppID));
        /// <summary>
        /// Shares a captured screenshot 📱
        /// </summary>
        /// <param name="includeAppLink">flag wether the app link should be embedded in the share</param>
        public virtual void ShareScreenshot(bool includeAppLink)
        {
            OnScreenshotBegin();
            // The file name is the current time in a fixed, invariant format, so no device locale
            // brings path separators or invalid characters into it.
            string pathToScreenShot = string.Format("{0}{1}.img", screenshotFolder, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture));
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On iOS the picture comes from a file saved by FileManager; other platforms
                // render ScreenshotCamera directly.
                StartCoroutine(iOSScreenshot(pathToScreenShot, (CallBackResponse<Texture2D> result) =>
                {
                    OnScreenshotEnd();
                    if (!result.HasData)
                    {
                        return;
                    }
                    // An empty iOSAppID is turned into null before asking AppInfos for the store
                    // URL.
                    NativeShare.ShareTexture(result.Data, includeAppLink ? SingletonBehaviour<AppInfos>.Instance.GetStoreURL(iOSAppID != string.Empty ? iOSAppID : null) : string.Empty);
                    // The picture is saved locally after sharing, without deleting any file
                    // already at that path.
                    SaveTo(result.Data, StorageTypes.LOCAL, pathToScreenShot, false);
                    Destroy(result.Data);
                }));
            }
            else
            {
                StartCoroutine(AndroidScreenshot(pathToScreenShot, (CallBackResponse<Texture2D> result) =>
                {
                    OnScreenshotEnd();
                    NativeShare.ShareTexture(result.Data, includeAppLink ? SingletonBehaviour<AppInfos>.Instance.GetStoreURL(iOSAppID != string.Empty ? iOSAppID : null) : string.Empty);
                    SaveTo(result.Data, StorageTypes.LOCAL, pathToScreenShot, false);
                    Destroy(result.Data);
                }));
            }
        }
        /// <summary>
        /// Makes a screenshot for the Android platform 📱
        /// </summary>
        /// <param name="pathToScreenshot">Path to the screenshot</param>
        /// <param name="callback">Callback when the screenshot action is completed</param>
        protected virtual IEnumerator AndroidScreenshot(string pathToScreenshot, Action<CallBackResponse<Texture2D>> callback)
        {
            // Waiting one frame lets OnScreenshotBegin changes take effect before rendering.
            yield return null;
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB64) { useMipMap = false, antiAliasing = 2, name = DateTime.Now.ToString(CultureInfo.CurrentCulture) };
            // ReadPixels copies from the active render texture, so rt must be active and the
            // camera rendered into it before reading.
            RenderTexture.active = rt;
            ScreenshotCamera.targetTexture = rt;
            Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            ScreenshotCamera.Render();
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            texture.Apply();
            // The camera target and active texture are reset before destroying rt so nothing keeps
            // pointing at a destroyed texture.
            ScreenshotCamera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
            StartCoroutine(Flash(1f));
            // The callback waits for the one-second flash to end, so sharing starts after the
            // flash has faded.
            yield return new WaitUntil(() => !flashActive);
            callback(new CallBackResponse<Texture2D>(texture));
        }
        /// <summary>
        /// Makes a screenshot for the iOS platform 📱
        /// </summary>
        /// <param name="pathToScreenshot">Path to the screenshot</param>
        /// <param name="callback">Callback when the screenshot action is completed</param>
        protected virtual IEnumerator iOSScreenshot(string pathToScreenshot, Action<CallBackResponse<Texture2D>> callback)
        {
            SingletonBehaviour<FileManager>.Instance.SaveScreenchot(pathToScreenshot);
            // The short delay gives the save time to start before the flash is drawn, so the flash
            // stays out of the capture.
            yield return new WaitForSeconds(0.2f);
            StartCoroutine(Flash(0.3f));
            // Polls every frame until the file exists; if it never appears this coroutine never
            // finishes.
            while (!SingletonBehaviour<FileManager>.Instance.CheckPath(SingletonBehaviour<FileManager>.Instance.GetPathFor(StorageTypes.LOCAL, pathToScreenshot, true), false))
            {
                yield return null;
            }
            byte[] picture = SingletonBehaviour<FileManager>.Instance.LoadFromLocal(pathToScreenshot);
            // A failed load still calls the callback, with null data.
            if (picture == null)
            {
                callback(new CallBackResponse<Texture2D>(null));
                yield break;
            }
            // The size here is a placeholder; LoadImage resizes the texture to the decoded image.
            Texture2D texture = new Texture2D(Screen.width, Screen.height);
            texture.LoadImage(picture);
            texture.Apply();
            callback(new CallBackResponse<Texture2D>(texture));
        }
        /// <summary>
        /// Saves a picture to the given path 📁
        /// </summary>
        /// <param name="picture">Picture to store</param>
        /// <param name="sType">Storage destination</param>
        /// <param name="path">Path to store the image</param>
        /// <param name="deleteBefore">Delete before saving</param>
        protected virtual void SaveTo(Texture2D picture, StorageTypes sType, string path, bool deleteBefore)
        {
            if (deleteBefore)
            {
                SingletonBehaviour<FileManager>.Instance.DeleteAt(path, sType);
            }
            SingletonBehaviour<FileManager>.Instance.SaveTexure2D(sType, path, picture, (CallBackResponse<bool> result) =>
            {
                // Only callbacks carrying data are logged; a response without data is ignored
                // silently.
                if (result.HasData)
                {
                    string name = SingletonBehaviour<FileManager>.Instance.GetFileName(path);
                    string pathTo = SingletonBehaviour<FileManager>.Instance.GetPathFor(sType, path);
                    if (result.Data)
                    {
                        LogExtensions.Log(LoggingLevel.INFO, string.Format("Saved picture {0} to {1}", name, pathTo), LogLevel);
                    }
                    else
                    {
                        LogExtensions.Log(LoggingLevel.ERROR, string.Format("Failed to save picture {0} to {1}", name, pathTo), LogLevel);
                    }
                }
            });
        }
        /// <summary>
        /// Invoked when the screenshot action begins 📸
        /// </summary>
        protected virtual void OnScreenshotBegin() { }
        /// <summary>
        /// Invoked when the screenshot action ends 📸
        /// </summary>
        protected virtual void OnScreenshotEnd() { }
        /// <summary>
        /// Coroutine that flashes the screen using the flash screen for the duration of the given time 📸
        /// </summary>
        /// <param name="time">duration of the flash in seconds</param>
        private IEnumerator Flash(float time)
        {
            flashActive = true;
            // Alpha falls by 8 per step, so the fade takes Ceil(255 / 8) = 32 steps, each lasting
            // time / 32 seconds.
            var stepCount = Mathf.Ceil(byte.MaxValue / 8f);
            var stepDuration = time / stepCount;
            var color = (Color32)ScreenshotFlash.color;
            color.a = byte.MaxValue;
            ScreenshotFlash.color = color;
            // Alpha runs 255, 247, ..., 7; the last step is followed by an explicit zero since the
            // loop never reaches it.
            for (int i = byte.MaxValue; i > 0; i -= 8)
            {
                color.a = (byte)i;
                ScreenshotFlash.color = color;
                yield return new WaitForSeconds(stepDuration);
            }
            color.a = 0;
            ScreenshotFlash.color = color;
            // Cleared only after the fade, which AndroidScreenshot waits on before calling back.
            flashActive = false;
        }
        #endregion
    }
}
