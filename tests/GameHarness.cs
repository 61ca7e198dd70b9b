using System;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using DoodleDash;
using MelraRel.WP7.GameFramework.Input;
using MelraRel.WP7.GameFramework.UI;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;

namespace Tests
{
    /// <summary>
    /// Starts DoodleDashGame as Program does (the phone raising Launching or Activated) and runs
    /// it frame by frame. Each harness has its own settings folder unless it is handed one.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        public DoodleDashGame Game { get; }
        public string SettingsDir { get; }

        public GameHarness(bool activated = false, string settingsDir = null)
        {
            // The phone's events live as long as the process: drop the handlers of earlier games.
            foreach (string name in new[] { "Launching", "Activated", "Deactivated", "Closing" })
            {
                typeof(PhoneApplicationService).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PhoneApplicationService.Current, null);
            }
            SettingsDir = settingsDir ?? Directory.CreateTempSubdirectory("doodledash-test").FullName;
            Environment.SetEnvironmentVariable("DOODLEDASH_SETTINGS_DIR", SettingsDir);
            IsolatedStorageSettings.ApplicationSettings.Reload();
            Game = new DoodleDashGame();
            if (activated) PhoneApplicationService.Current.RaiseActivated();
            else PhoneApplicationService.Current.RaiseLaunching();
            Frames(1);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Game.RunOneFrame();
        }

        /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
        public void Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return;
                Game.RunOneFrame();
            }
            throw new TimeoutException("The game did not get there in " + maxFrames + " frames.");
        }

        public T Screen<T>() where T : GameScreen
        {
            return Game.Screens.GetScreens().OfType<T>().LastOrDefault();
        }

        /// <summary>Runs until a loaded screen of that type is on top and the one it replaced has gone.</summary>
        public T WaitFor<T>(int maxFrames = 600) where T : GameScreen
        {
            Until(() => Game.Screens.FocusScreen is T && Game.Screens.FocusScreen.IsLoaded, maxFrames);
            Frames(1);
            return (T)Game.Screens.FocusScreen;
        }

        /// <summary>A tap on the topmost screen, as the touch panel hands it on.</summary>
        public void Tap(Vector2 position)
        {
            GameScreen top = Game.Screens.FocusScreen;
            top.CheckInput(position, InputType.Pressed, 1, out bool cancel);
            Frames(1);
            top.CheckInput(position, InputType.Released, 1, out cancel);
            Frames(1);
        }

        /// <summary>The phone's Back key on the topmost screen.</summary>
        public void Back()
        {
            Game.Screens.FocusScreen.TriggerBackKeyPressedEvent(this, new CancelEventArgs(false));
            Frames(1);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
