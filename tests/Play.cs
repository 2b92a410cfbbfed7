using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the game as the player starts it: a fresh scene, a temporary data folder and the
    /// game's static state as a new process has it; frames are stepped in fixed time.
    /// </summary>
    public sealed class Play : IDisposable
    {
        public readonly string Data;
        public readonly List<(string text, LogType type)> Log = new List<(string, LogType)>();
        public GameScene Scene;
        public Commands Commands;

        public Play(Action<Options> configure = null, string data = null)
        {
            Host.UnloadAll();
            ResetGameStatics();
            Data = data ?? Path.Combine(Path.GetTempPath(), "mathgame-tests", Guid.NewGuid().ToString("N"));
            Application.logMessageReceived += (text, stack, type) => Log.Add((text, type));
            Options options = new Options { DataFolder = Data };
            configure?.Invoke(options);
            Scene = GameScene.Load(options);
            Commands = new Commands(Scene);
            Frames(5);
        }

        public GameManager GM { get { return Scene.GameManager; } }
        public ActiveLevel Level { get { return GM.activeLevel; } }
        public IEnumerable<string> Errors { get { return Log.Where(l => l.type == LogType.Error || l.type == LogType.Exception).Select(l => l.text); } }

        public void Frames(int count = 1, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++) Host.RunFrame(deltaTime);
        }

        /// <summary>Runs a command as the player would, then a frame; fails on anything it prints but show.</summary>
        public string Do(string command)
        {
            string output = Commands.Execute(command);
            Frames(1);
            if (!command.StartsWith("show")) Assert.Equal("", output);
            return output;
        }

        public string Show() { return Commands.Execute("show"); }

        /// <summary>Opens a level from the level panel, as a user would.</summary>
        public void Open(string lessonID)
        {
            GM.LoadLevelByLessonID(lessonID);
            GM.gui.ShowQuestionPanel();
            Frames(3);
        }

        /// <summary>Runs the action as on a device whose culture writes decimals with a comma.</summary>
        public static void OnCommaDecimalDevice(Action action)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { action(); } finally { CultureInfo.CurrentCulture = culture; }
        }

        static void ResetGameStatics()
        {
            foreach (string name in new[] { "OnLanguageChanged", "OnFontChangedNotify" })
                typeof(Translate).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(Singleton).GetProperty(nameof(Singleton.Quitting)).SetValue(null, false);
            typeof(SavePlayHistory).GetField("playHistoryEmpty", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            SavePlayHistory.ConfirmDeletePlayHistoryPressCount = 0;
        }

        public void Dispose()
        {
            Host.UnloadAll();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
