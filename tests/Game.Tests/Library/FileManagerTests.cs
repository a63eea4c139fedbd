using System.IO;
using System.Linq;
using System.Text;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    public class FileManagerTests : TestBase
    {
        readonly FileManager m_files;

        public FileManagerTests()
        {
            m_files = new GameObject("Files").AddComponent<FileManager>();
        }

        [Fact]
        public void TextFilesSaveLoadAndDelete()
        {
            CallBackResponse<bool> saved = null;
            CallBackResponse<string> loaded = null;

            m_files.SaveTextFile(StorageTypes.LOCAL, "/notes/today.txt", "héllo", Encoding.UTF8, r => saved = r);
            Assert.True(saved.Data);
            Assert.Equal("héllo", File.ReadAllText(Path.Combine(DataPath, "notes", "today.txt")));
            m_files.LoadTextFile(StorageTypes.LOCAL, "/notes/today.txt", Encoding.UTF8, r => loaded = r);
            Assert.Equal(LoadingState.ENDED, loaded.LoadingState);
            Assert.Equal("héllo", loaded.Data);

            Assert.True(m_files.DeleteAt("/notes/today.txt", StorageTypes.LOCAL));
            m_files.LoadTextFile(StorageTypes.LOCAL, "/notes/today.txt", Encoding.UTF8, r => loaded = r);
            Assert.Equal(LoadingState.FILE_DOES_NOT_EXIST, loaded.LoadingState);
            Assert.False(m_files.DeleteAt("/notes/today.txt", StorageTypes.LOCAL));
        }

        [Fact]
        public void TexturesAndStereoClipsRoundTrip()
        {
            var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture.SetPixels32(new[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 128), new Color32(0, 0, 255, 255), new Color32(1, 2, 3, 4) });
            CallBackResponse<Texture2D> picture = null;
            m_files.SaveTexure2D(StorageTypes.LOCAL, "/pictures/a.tex", texture, null);
            m_files.LoadTexture2D(StorageTypes.LOCAL, "/pictures/a.tex", r => picture = r);
            Assert.Equal(LoadingState.ENDED, picture.LoadingState);
            Assert.Equal(TextureFormat.ARGB32, picture.Data.format);
            Assert.Equal(texture.GetPixels32(), picture.Data.GetPixels32());

            var clip = AudioClip.Create("voice", 100, 2, 8000, false);
            float[] samples = Enumerable.Range(0, 200).Select(i => i / 200f).ToArray();
            clip.SetData(samples, 0);
            CallBackResponse<AudioClip> sound = null;
            m_files.SaveAudioClip(StorageTypes.LOCAL, "/sounds/voice.clip", clip, null);
            m_files.LoadAudioClip(StorageTypes.LOCAL, "/sounds/voice.clip", r => sound = r);
            Assert.Equal(new[] { 100, 2, 8000 }, new[] { sound.Data.samples, sound.Data.channels, sound.Data.frequency });
            var back = new float[200];
            sound.Data.GetData(back, 0);
            Assert.Equal(samples, back);
        }

        [Fact]
        public void MissingFilesParseErrorsFailedWritesAndRemoteStorageReportFailure()
        {
            Assert.Null(m_files.LoadFromLocal("/none.tex"));
            CallBackResponse<Texture2D> picture = null;
            m_files.LoadTexture2D(StorageTypes.LOCAL, "/none.tex", r => picture = r);
            Assert.Equal(LoadingState.FILE_DOES_NOT_EXIST, picture.LoadingState);

            Assert.Equal("", m_files.SaveToLocal("/bad.txt", new byte[] { 0xff, 0xfe }));
            CallBackResponse<string> text = null;
            m_files.LoadTextFile(StorageTypes.LOCAL, "/bad.txt", new UTF8Encoding(false, true), r => text = r);
            Assert.Equal(LoadingState.FILE_PARSING_ERROR, text.LoadingState);

            CallBackResponse<bool> saved = null;
            Directory.CreateDirectory(Path.Combine(DataPath, "folder"));
            m_files.SaveTextFile(StorageTypes.LOCAL, "/folder", "x", Encoding.UTF8, r => saved = r);
            Assert.False(saved.Data);
            m_files.SaveTextFile(StorageTypes.REMOTE, "/x.txt", "x", Encoding.UTF8, r => saved = r);
            Assert.False(saved.Data);
            Assert.Equal(5, Errors.Count);
        }

        [Fact]
        public void PathsNamesAndScreenshots()
        {
            Assert.Equal(DataPath + "/a/b.txt", m_files.GetPathFor(StorageTypes.LOCAL, "/a/b.txt"));
            Assert.Equal("b.tar.gz", m_files.GetFileName("a/b.tar.gz"));
            Assert.Equal("b", m_files.GetFileName("a/b.tar.gz", false));

            string file = DataPath + "/new/dir/f.txt";
            Assert.False(m_files.CheckPath(file, false));
            Assert.True(m_files.CheckPath(file));
            Assert.True(Directory.Exists(DataPath + "/new/dir") && !File.Exists(file));

            m_files.SaveScreenchot("/shots/s.png");
            Assert.True(m_files.CheckPath(DataPath + "/shots/s.png", false));

            new GameObject("Api").AddComponent<APIManager>().SetAPIManager("http://host/api");
            Assert.Equal("http://host/api/levels", m_files.GetPathFor(StorageTypes.REMOTE, "/levels"));
        }
    }
}
