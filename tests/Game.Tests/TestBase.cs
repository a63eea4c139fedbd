using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Every test starts from the stand-in's reset, with its own persistentDataPath, and collects
    /// the errors and exceptions logged while it runs.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string DataPath;
        protected readonly List<string> Errors = new List<string>();
        protected readonly List<string> Logs = new List<string>();

        protected TestBase()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Engine.Reset();
            Application.logMessageReceived += OnLog;
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            Logs.Add(condition);
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(condition + "\n" + stackTrace);
        }

        /// <summary>Runs frames until the condition holds; fails after the given number.</summary>
        protected void StepUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return;
                Engine.Step();
            }
            Assert.True(condition(), "condition not reached after " + maxFrames + " frames");
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
