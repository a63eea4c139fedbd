/*
 * Reads and writes textures, audio clips and text as raw byte files under the application's
 * persistent data folder; remote storage is only logged and reported as failed. Save calls encode
 * the object into bytes with a small custom header, then SaveFile writes them through SaveToLocal
 * and reports success as a bool callback. Load calls read bytes with LoadFromLocal and pass them
 * to HandleBeginLoad, which picks a decoder from the requested type and hands the result to
 * HandleEndLoad, which reports a LoadingState with the decoded object. Every callback runs
 * synchronously before the public call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;

namespace nl.SOLLETIX.Managers
{
    public class FileManager : SingletonBehaviour<FileManager>
    {
        #region Editor Fields

        #region Logging

        /// <summary>
        /// Passed as the third argument of LogExtensions.Log with the Critical-level failure
        /// messages; the next field plays the same part for the Release-level success messages.
        /// </summary>
        [Header("Logging"), SerializeField]
        private LoggingLevel FileManagerErrorLogLevel;

        [SerializeField]
        private LoggingLevel FileManagerInfoLogLevel;

        #endregion

        #endregion

        #region Public

        /// <summary>
        /// Returns true only when File.Delete completes. A missing file, an exception or a
        /// non-local storage type each log and return false. CheckPath is called with createDir
        /// false, so the existence check never creates folders.
        /// </summary>
        public bool DeleteAt(string path, StorageTypes storageType)
        {
            string fullPath = GetPathFor(storageType, path, true);
            if (storageType.Equals(StorageTypes.LOCAL))
            {
                if (CheckPath(fullPath, false))
                {
                    try
                    {
                        File.Delete(fullPath);
                        LogExtensions.Log(LoggingLevel.Release,
                            $"File {GetFileName(path)} at path {GetPathFor(StorageTypes.LOCAL, path)} was deleted succesfully",
                            FileManagerInfoLogLevel);
                        return true;
                    }

                    catch (Exception exception)
                    {
                        LogExtensions.Log(LoggingLevel.Critical,
                            $"Failed to delete file {GetFileName(fullPath)} because of the following error message:{Environment.NewLine}{exception.Message}",
                            FileManagerErrorLogLevel);
                        return false;
                    }
                }

                LogExtensions.Log(LoggingLevel.Critical,
                    $"Directory {GetPathFor(StorageTypes.LOCAL, path)} for file {GetFileName(path)} does not exist",
                    FileManagerErrorLogLevel);
                return false;
            }

            LogExtensions.Log(LoggingLevel.Critical, "Remote deletion not implemented yet.",
                FileManagerErrorLogLevel);
            return false;
        }

        /// <summary>
        /// The capture is written to persistentDataPath + path by plain concatenation, so path
        /// should begin with a separator.
        /// </summary>
        public void SaveScreenchot(string path) { ScreenCapture.CaptureScreenshot(GetPathFor(StorageTypes.LOCAL, path, true)); }

        /// <summary>
        /// Returns an empty string on success and the exception message on failure; SaveFile turns
        /// that into a bool through HandleSaveErrorMessage. CheckPath runs first to create the
        /// missing parent folder, because File.WriteAllBytes does not create directories; an
        /// existing file is overwritten.
        /// </summary>
        public string SaveToLocal(string path, byte[] fileData)
        {
            string pathToFile = GetPathFor(StorageTypes.LOCAL, path);
            CheckPath(pathToFile);

            try
            {
                File.WriteAllBytes(pathToFile, fileData);
                return String.Empty;
            }

            catch (Exception exception) { return exception.Message; }
        }

        /// <summary>
        /// The texture is encoded only on the local branch; any other storage type logs and calls
        /// back with false.
        /// </summary>
        public void SaveTexure2D(StorageTypes storageType, string path, Texture2D texture,
            Action<CallBackResponse<bool>> callback)
        {
            if (storageType.Equals(StorageTypes.LOCAL))
            {
                SaveFile(StorageTypes.LOCAL, TextureToBytes(texture), path, callback);
                return;
            }

            LogExtensions.Log(LoggingLevel.Critical, "Remote save for 2D textures not implemented yet.",
                FileManagerErrorLogLevel);
            callback.Invoke(new CallBackResponse<bool>(false));
        }

        /// <summary>
        /// The text is encoded before the storage type is checked, so the encoding is used even for
        /// requests that end up rejected as remote.
        /// </summary>
        public void SaveTextFile(StorageTypes storageType, string path, string text, Encoding encoding,
            Action<CallBackResponse<bool>> callback)
        {
            byte[] convertedText = encoding.GetBytes(text);

            if (storageType.Equals(StorageTypes.LOCAL))
            {
                SaveFile(storageType, convertedText, path, callback);
                return;
            }

            LogExtensions.Log(LoggingLevel.Critical, "Remote save for text files not implemented yet.",
                FileManagerErrorLogLevel);
            callback.Invoke(new CallBackResponse<bool>(false));
        }

        /// <summary>
        /// ClipToBytes reads the clip's full sample data before the storage check, even when the
        /// request is then rejected as remote.
        /// </summary>
        public void SaveAudioClip(StorageTypes storageType, string path, AudioClip clip,
            Action<CallBackResponse<bool>> callback)
        {
            byte[] audioData = ClipToBytes(clip);

            if (storageType.Equals(StorageTypes.LOCAL))
            {
                SaveFile(storageType, audioData, path, callback);
                return;
            }

            LogExtensions.Log(LoggingLevel.Critical, "Remote save for audio clip not implemented yet.",
                FileManagerErrorLogLevel);
            callback.Invoke(new CallBackResponse<bool>(false));
        }

        /// <summary>
        /// Returns null both when the file is absent and when reading throws, so callers cannot
        /// tell these apart; HandleBeginLoad reports either as FILE_DOES_NOT_EXIST. createDir false
        /// keeps a read from creating folders.
        /// </summary>
        public byte[] LoadFromLocal(string path)
        {
            string pathToFile = GetPathFor(StorageTypes.LOCAL, path);
            if (!CheckPath(pathToFile, false))
                return null;

            try { return File.ReadAllBytes(pathToFile); }
            catch (Exception exception)
            {
                LogExtensions.Log(LoggingLevel.Critical,
                    $"Impossible to find the file {GetFileName(path)} at path {pathToFile} because of the following error message:{Environment.NewLine}{exception.Message}",
                    FileManagerErrorLogLevel);
                return null;
            }
        }

        /// <summary>
        /// The encoding may be null; HandleBeginLoad substitutes UTF-8.
        /// </summary>
        public void LoadTextFile(StorageTypes storageType, string path, Encoding encoding,
            Action<CallBackResponse<string>> callback)
        {
            if (storageType.Equals(StorageTypes.LOCAL))
            {
                HandleBeginLoad(StorageTypes.LOCAL, path, LoadFromLocal(path), callback, encoding);
                return;
            }

            LogExtensions.Log(LoggingLevel.Critical, "Remote loading not implemented yet", FileManagerErrorLogLevel);
            callback.Invoke(new CallBackResponse<string>(null));
        }

        /// <summary>
        /// Runs synchronously: the callback receives FILE_DOES_NOT_EXIST, FILE_PARSING_ERROR, or
        /// ENDED with the decoded texture.
        /// </summary>
        public void LoadTexture2D(StorageTypes storageType, string path, Action<CallBackResponse<Texture2D>> callback)
        {
            if (storageType.Equals(StorageTypes.LOCAL))
            {
                HandleBeginLoad(StorageTypes.LOCAL, path, LoadFromLocal(path), callback);
                return;
            }

            LogExtensions.Log(LoggingLevel.Critical, "Remote loading not implemented yet", FileManagerErrorLogLevel);
            callback.Invoke(new CallBackResponse<Texture2D>(null));
        }

        /// <summary>
        /// The file must hold the layout written by ClipToBytes; the decoded clip arrives with
        /// LoadingState.ENDED.
        /// </summary>
        public void LoadAudioClip(StorageTypes storageType, string path, Action<CallBackResponse<AudioClip>> callback)
        {
            if (storageType.Equals(StorageTypes.LOCAL))
            {
                HandleBeginLoad(StorageTypes.LOCAL, path, LoadFromLocal(path), callback);
                return;
            }

            LogExtensions.Log(LoggingLevel.Critical, "Remote loading not implemented yet", FileManagerErrorLogLevel);
            callback.Invoke(new CallBackResponse<AudioClip>(null));
        }

        /// <summary>
        /// With createDir true, it returns true whether or not the file exists, creating the parent
        /// directory when the file is missing, so the answer means "ready to write". With createDir
        /// false, it returns only File.Exists. Example: a missing ".../data/a.bin" with default
        /// arguments creates ".../data" and returns true.
        /// </summary>
        public bool CheckPath(string path, bool createDir = true)
        {
            bool fileExists = File.Exists(path);
            if (!fileExists && createDir)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                return true;
            }

            return fileExists;
        }

        /// <summary>
        /// Splits only on '/', so a path using backslashes comes back whole. Without the extension,
        /// it keeps the text before the first dot: "saves/map.v2.png" gives "map.v2.png", or "map".
        /// </summary>
        public string GetFileName(string path, bool keepExtension = true)
        {
            string[] pathSplit = path.Split('/');

            return keepExtension ? pathSplit[pathSplit.Length - 1] : pathSplit[pathSplit.Length - 1].Split('.')[0];
        }

        /// <summary>
        /// The base and relativePath are joined with no separator added, so "/saves/a.png" gives
        /// persistentDataPath + "/saves/a.png", while "saves/a.png" would be glued onto the folder
        /// name. Remote paths use the URL prefix from the APIManager singleton.
        /// </summary>
        public string GetPathFor(StorageTypes storageType, string relativePath, bool withFileName = false)
        {
            return (storageType.Equals(StorageTypes.LOCAL) ? Application.persistentDataPath : SingletonBehaviour<APIManager>.Instance.APIPrefixURL) +
                   relativePath;
        }

        #endregion

        #region Private

        /// <summary>
        /// Only the local branch writes anything. There the callback may be null; the remote branch
        /// and the branch for any other storage type invoke it directly.
        /// </summary>
        private void SaveFile(StorageTypes storageType, byte[] fileData, string path,
            Action<CallBackResponse<bool>> callback)
        {
            string fileName = GetFileName(path);
            string storagePath = GetPathFor(storageType, path);
            
                LogExtensions.Log(LoggingLevel.Release,$"Parsing parameters to save {fileName} to {storagePath} on {storageType} storage.",FileManagerInfoLogLevel);
            

            if (storageType.Equals(StorageTypes.LOCAL))
            {
                LogExtensions.Log(LoggingLevel.Release,$"Saving {fileName} to {storagePath} on {storageType} storage.",FileManagerInfoLogLevel);

                // SaveToLocal gets the relative path and resolves the full path itself;
                // storagePath here is used only for log text.
                string errorMessage = SaveToLocal(path, fileData);
                callback?.Invoke(
                    new CallBackResponse<bool>(HandleSaveErrorMessage(fileName, errorMessage, storagePath,
                        storageType)));
            }

            else
            {
                if (storageType.Equals(StorageTypes.REMOTE))
                {
                    LogExtensions.Log(LoggingLevel.Critical, "Remote save not implemented yet.",
                        FileManagerErrorLogLevel);
                    callback.Invoke(new CallBackResponse<bool>(false));
                }

                else
                {
                    LogExtensions.Log(LoggingLevel.Critical,
                        $"Impossible to save file {fileName} to location {storagePath} because no storage type was specified.",
                        FileManagerErrorLogLevel);
                    callback.Invoke(new CallBackResponse<bool>(false));
                }
            }
        }

        /// <summary>
        /// Turns SaveToLocal's string result into the callback's bool: empty means success and logs
        /// at Release level, while any other text logs that message and returns false. errorMessage
        /// must not be null, since Equals is called on it.
        /// </summary>
        private bool HandleSaveErrorMessage(string fileName, string errorMessage, string storagePath,
            StorageTypes storageType)
        {
            if (errorMessage.Equals(string.Empty))
                LogExtensions.Log(LoggingLevel.Release,
                    $"File {fileName} saved to {storagePath} on {storageType} storage", FileManagerInfoLogLevel);

            else
            {
                LogExtensions.Log(LoggingLevel.Critical,
                    $"Impossible to save file {fileName} on {storageType} storage to {storagePath} because of the following error message:{Environment.NewLine}{errorMessage}",
                    FileManagerErrorLogLevel);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Bridges the generic callback to concrete decoders. typeof(T) is tested at run time, and
        /// the callback is cast to the matching closed type, which succeeds because T is that type.
        /// Null data means the read failed, and the method stops with FILE_DOES_NOT_EXIST before
        /// any decoding. Any T other than string or Texture2D falls through to the audio decoder.
        /// </summary>
        private void HandleBeginLoad<T>(StorageTypes sType, string filePath, byte[] data,
            Action<CallBackResponse<T>> callback, Encoding encoding = null)
        {
            if (data == null)
            {
                LogExtensions.Log(LoggingLevel.Critical,
                    $"Impossible to load file {GetFileName(filePath)} at path {GetPathFor(sType, filePath)} because it does not exist",
                    FileManagerErrorLogLevel);
                callback.Invoke(new CallBackResponse<T>(LoadingState.FILE_DOES_NOT_EXIST));
                return;
            }

            LogExtensions.Log(LoggingLevel.Release,
                $"Data bytes of {GetPathFor(sType, filePath, true)} from {sType} storage succesfully loaded",
                FileManagerInfoLogLevel);

            // Handle string type conversions.
            if (typeof(T) == typeof(string))
            {
                // A null encoding defaults to UTF-8 here.
                HandleEndLoad(sType, filePath, BytesToText(data, encoding ?? Encoding.UTF8),
                    callback as Action<CallBackResponse<string>>);
                return;
            }

            // Handle Texture2D type conversions.
            if (typeof(T) == typeof(Texture2D))
            {
                // BytesToTexture has no null check of its own and relies on the null test above.
                HandleEndLoad(sType, filePath, BytesToTexture(data), callback as Action<CallBackResponse<Texture2D>>);
                return;
            }

            // Handle AudioData type conversions.
            HandleEndLoad(sType, filePath, BytesToAudio(data), callback as Action<CallBackResponse<AudioClip>>);
        }

        /// <summary>
        /// A null decoded value becomes FILE_PARSING_ERROR; BytesToText returns null when decoding
        /// throws, which lands here. Otherwise ENDED carries the object.
        /// </summary>
        private void HandleEndLoad<T>(StorageTypes sType, string filePath, T data,
            Action<CallBackResponse<T>> callback)
        {
            if (data == null)
            {
                LogExtensions.Log(LoggingLevel.Critical,
                    $"Impossible to parse data from {GetPathFor(sType, filePath, true)} on {sType} storage",
                    FileManagerErrorLogLevel);
                callback.Invoke(new CallBackResponse<T>(LoadingState.FILE_PARSING_ERROR));
                return;
            }

            LogExtensions.Log(LoggingLevel.Release,
                $"Succesfully parsed {GetPathFor(sType, filePath, true)} from {sType} storage", FileManagerInfoLogLevel);
            callback.Invoke(new CallBackResponse<T>(LoadingState.ENDED, data));
        }

        #region Conversions

        /// <summary>
        /// Decodes the layout written by ClipToBytes into a non-streamed clip named
        /// "lastLoadedClip". Example: 8005 bytes from a stereo 44100 Hz clip give 2000 interleaved
        /// floats, so the clip is created with 1000 samples per channel.
        /// </summary>
        private AudioClip BytesToAudio(byte[] bytes)
        {
            if (bytes == null)
                return null;

            AudioClipInfos infos = BytesToClipInfos(bytes);
            // SampleLength is the total count of interleaved values while AudioClip.Create expects
            // samples per channel, so it is divided by the channel count.
            AudioClip clipBeingLoaded =
                AudioClip.Create("lastLoadedClip", infos.SampleLength / infos.Channels, infos.Channels, infos.Frequency, false);
            // SetData at offset 0 writes the whole interleaved array into the new clip.
            clipBeingLoaded.SetData(infos.Samples, 0);
            clipBeingLoaded.LoadAudioData();

            return clipBeingLoaded;
        }

        private string BytesToText(byte[] data, Encoding encoding)
        {
            try { return encoding.GetString(data); }
            catch (Exception exception)
            {
                LogExtensions.Log(LoggingLevel.Critical,
                    $"Impossible to load content of of text file because of the following error message:{Environment.NewLine}{exception.Message}",
                    FileManagerErrorLogLevel);
                return null;
            }
        }

        /// <summary>
        /// Reverses TextureToBytes: bytes 0-3 hold the width, bytes 4-7 the height, byte 8 the
        /// format value, and the raw pixel data starts at byte 9. yBytes holds the first eight
        /// bytes, so ToInt32 at offset 4 reads the height. Example: a 25-byte file with width 2,
        /// height 2 and 16 raw bytes builds a 2x2 texture from those 16 bytes. Input shorter than
        /// nine bytes throws instead of returning null.
        /// </summary>
        private Texture2D BytesToTexture(byte[] data)
        {
            Vector2 mapSize = new Vector2();
            byte[] xBytes = data.Take(4).ToArray();
            byte[] yBytes = data.Take(8).ToArray();

            mapSize.x = BitConverter.ToInt32(xBytes, 0);
            mapSize.y = BitConverter.ToInt32(yBytes, 4);

            // The single format byte is widened to an int with zero upper bytes before being cast
            // to TextureFormat.
            int textureFormat = BitConverter.ToInt32(new[] {data[8], (byte) 0, (byte) 0, (byte) 0}, 0);
            byte[] extractedData = new byte[data.Length - 9];
            Array.Copy(data, 9, extractedData, 0, extractedData.Length);

            Texture2D loadedTexture = new Texture2D((int) mapSize.x, (int) mapSize.y,
                (TextureFormat) textureFormat, false);
            // The raw bytes must match the width, height and format read from the header; Apply
            // then commits the pixel data.
            loadedTexture.LoadRawTextureData(extractedData);
            loadedTexture.Apply();

            return loadedTexture;
        }

        #endregion

        #region Save/Load byte manipulation

        /// <summary>
        /// Layout: byte 0 is the low byte of the channel count, bytes 1-4 are the frequency as a
        /// BitConverter Int32 in the machine's byte order, and every interleaved float sample
        /// follows as 4 bytes. Example: a stereo 44100 Hz clip with 1000 samples per channel gives
        /// 2000 floats, so 2000 * 4 + 5 = 8005 bytes.
        /// </summary>
        private byte[] ClipToBytes(AudioClip clip)
        {
            float[] samples = new float[clip.samples * clip.channels];
            byte[] channels = BitConverter.GetBytes(clip.channels).Take(1).ToArray();
            List<byte> freqInByte = BitConverter.GetBytes(clip.frequency).ToList();

            clip.GetData(samples, 0);
            if (freqInByte.Count < 4)
                for (int i = 0; i < 4 - freqInByte.Count; i++)
                    freqInByte.Add(0);

            byte[] arrayToStoreSettings = new byte[samples.Length * 4 + 5];
            arrayToStoreSettings[0] = channels[0];

            for (int i = 1; i < 5; i++)
                arrayToStoreSettings[i] = freqInByte[i - 1];

            // Buffer.BlockCopy counts bytes, not floats, so the length is everything after the
            // 5-byte header, which equals samples.Length * 4.
            Buffer.BlockCopy(samples, 0, arrayToStoreSettings, 5, arrayToStoreSettings.Length - 5);

            return arrayToStoreSettings;
        }

        /// <summary>
        /// Reads the header written by ClipToBytes and converts each following 4-byte group back to
        /// a float; integer division drops any trailing bytes short of a full group. SampleLength
        /// is set to the interleaved total, not the count per channel.
        /// </summary>
        private AudioClipInfos BytesToClipInfos(byte[] array)
        {
            int channels = BitConverter.ToInt32(new[] {array[0], (byte) 0, (byte) 0, (byte) 0}, 0);
            int freq = BitConverter.ToInt32(new[] {array[1], array[2], array[3], array[4]}, 0);

            byte[] data = new byte[array.Length - 5];
            Array.Copy(array, 5, data, 0, data.Length);

            float[] samples = new float[data.Length / 4];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = BitConverter.ToSingle(data, i * 4);

            return new AudioClipInfos(samples.Length, channels, freq, samples);
        }

        /// <summary>
        /// Builds the 9-byte header read by BytesToTexture (width, height, one format byte)
        /// followed by GetRawTextureData. The format enum is cast to byte, so only values from 0 to
        /// 255 are kept intact.
        /// </summary>
        private byte[] TextureToBytes(Texture2D texture)
        {
            byte[] textureWidth = BitConverter.GetBytes(texture.width);
            byte[] textureHeight = BitConverter.GetBytes(texture.height);

            List<byte> listToConvert = new List<byte>();

            byte[] textureData = texture.GetRawTextureData();

            for (int i = 0; i < 4; i++)
                listToConvert.Add(textureWidth[i]);

            for (int i = 0; i < 4; i++)
                listToConvert.Add(textureHeight[i]);

            listToConvert.Add((byte) texture.format);
            byte[] returnArray = new byte[9 + textureData.Length];

            listToConvert.ToArray().CopyTo(returnArray, 0);
            textureData.CopyTo(returnArray, 9);

            return returnArray;
        }

        #endregion

        #endregion
    }
}
