using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.Utils;
using nl.SOLLETIX.Utils.Containers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Library
{
    public class ShareManagerTests : TestBase
    {
        /// <summary>Opens the iOS capture, which the stand-in's platform never takes, and hides its UI while capturing.</summary>
        class Share : ShareManager
        {
            public bool UiHidden;
            public IEnumerator CaptureOnIos(string path, Action<CallBackResponse<Texture2D>> callback) { return iOSScreenshot(path, callback); }
            protected override void OnScreenshotBegin() { UiHidden = true; }
            protected override void OnScreenshotEnd() { UiHidden = false; }
        }

        readonly Share m_share;
        readonly Image m_flash;
        readonly string m_store = "https://play.google.com/store/apps/details?id=" + Application.identifier;

        public ShareManagerTests()
        {
            Screen.width = 64;
            Screen.height = 32;
            new GameObject("Files").AddComponent<FileManager>();
            new GameObject("App").AddComponent<AppInfos>();
            m_flash = new GameObject("Flash").AddComponent<Image>();
            var camera = new GameObject("Screenshot camera").AddComponent<Camera>();
            m_share = new GameObject("Share").AddComponent<Share>().Set("ScreenshotFlash", m_flash).Set("ScreenshotCamera", camera);
        }

        public override void Dispose()
        {
            Screen.width = 1920;
            Screen.height = 1080;
            base.Dispose();
        }

        [Fact]
        public void ShareApplicationSharesTheTextAndTheStoreUrl()
        {
            m_share.ShareApplication();
            Assert.Contains("[NativeShare] text: \"Try out this application !\" url: \"" + m_store + "\"", Logs);
        }

        [Fact]
        public void ShareScreenshotCapturesFlashesSharesAndSavesThePicture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US"); // dates as 12/14/2026 10:23:09 AM
            m_share.ShareScreenshot(true);
            CultureInfo.CurrentCulture = culture;
            Engine.Step(10);
            Assert.InRange(m_flash.color.a, 0.1f, 0.99f);
            Assert.True(m_share.UiHidden); // captured a frame ago, with the UI hidden
            StepUntil(() => Logs.Any(l => l.StartsWith("[NativeShare] picture")), 200);
            Assert.False(m_share.UiHidden);

            Assert.Equal("[NativeShare] picture 64x32 text: \"" + m_store + "\"", Logs.Last(l => l.StartsWith("[NativeShare]")));
            Assert.Equal(0f, m_flash.color.a);
            string[] saved = Directory.GetFiles(Path.Combine(DataPath, "Screenshots"), "*.img");
            Assert.Equal(9 + 64 * 32 * 4, new FileInfo(saved.Single()).Length);

            m_share.ShareScreenshot(false);
            StepUntil(() => Logs.Contains("[NativeShare] picture 64x32 text: \"\""), 200);
        }

        [Fact]
        public void TheIosCaptureWaitsForTheScreenshotFile()
        {
            CallBackResponse<Texture2D> result = null;
            m_share.StartCoroutine(m_share.CaptureOnIos("/shot.png", r => result = r));
            // the stand-in writes the capture at once; a device writes it later
            string file = DataPath + "/shot.png";
            byte[] png = File.ReadAllBytes(file);
            File.Delete(file);

            Engine.Step(30);
            Assert.Null(result);
            File.WriteAllBytes(file, png);
            StepUntil(() => result != null, 5);
            Assert.Equal(64, result.Data.width);
        }
    }
}
