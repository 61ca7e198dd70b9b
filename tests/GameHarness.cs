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
using Microsoft.Xna.Framework.Input.Touch;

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
        /// <summary>What the game and the phone stand-ins wrote on the console.</summary>
        public StringWriter Output { get; } = new StringWriter();
        private readonly TextWriter console = Console.Out;

        /// <summary>The recommended-games server stand-in, reached through http_proxy as the README's start does.</summary>
        public static readonly Stubs.Recommend.RecommendServer RecommendServer = new Stubs.Recommend.RecommendServer(0);

        static GameHarness()
        {
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + RecommendServer.Port);
        }

        public GameHarness(bool activated = false, string settingsDir = null, Action<DoodleDashGame> setup = null)
        {
            // As in the game, web and service callbacks come on the thread pool, not through the test runner.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            // The phone's events live as long as the process: drop the handlers of earlier games.
            foreach (string name in new[] { "Launching", "Activated", "Deactivated", "Closing" })
            {
                typeof(PhoneApplicationService).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PhoneApplicationService.Current, null);
            }
            SettingsDir = settingsDir ?? Directory.CreateTempSubdirectory("doodledash-test").FullName;
            Environment.SetEnvironmentVariable("DOODLEDASH_SETTINGS_DIR", SettingsDir);
            IsolatedStorageSettings.ApplicationSettings.Reload();
            // The framework keeps its two blend states for the life of the process; each game here has its own device.
            MelraRel.WP7.GameFramework.Helper.blendAlpha = MelraRel.WP7.GameFramework.Helper.blendColor = null;
            Console.SetOut(Output);
            Game = new DoodleDashGame();
            Program.Prepare(Game);
            setup?.Invoke(Game);
            if (activated) PhoneApplicationService.Current.RaiseActivated();
            else PhoneApplicationService.Current.RaiseLaunching();
            Frames(1);
        }

        // MonoGame's loop runs the work other threads hand to the game thread (textures made in
        // web and service callbacks) after each frame; RunOneFrame alone does not.
        private static readonly MethodInfo runQueued = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        private void Frame()
        {
            Game.RunOneFrame();
            runQueued.Invoke(null, null);
        }

        /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
        public void Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return;
                Frame();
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
            Touch(position, InputType.Pressed);
            Touch(position, InputType.Released);
        }

        /// <summary>A tap on the middle of an element that the owner keeps in a field.</summary>
        public void TapOn(object owner, string field)
        {
            Tap(Field<MelraRel.WP7.GameFramework.Element>(owner, field).Bounds.Center.ToVector2());
        }

        /// <summary>A private field of a screen or sprite.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null) return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>One touch event handed to the touch panel, as the phone's screen did, then a frame.</summary>
        public void Touch(Vector2 position, InputType type)
        {
            TouchLocationState state = type == InputType.Pressed ? TouchLocationState.Pressed
                : type == InputType.Moved ? TouchLocationState.Moved : TouchLocationState.Released;
            TouchScreen.Touch(state, position);
            Frames(1);
        }

        /// <summary>A finger drawn from one point to another in steps.</summary>
        public void Drag(Vector2 from, Vector2 to)
        {
            Touch(from, InputType.Pressed);
            for (int step = 1; step <= 5; step++) Touch(Vector2.Lerp(from, to, step / 5f), InputType.Moved);
            Touch(to, InputType.Released);
        }

        /// <summary>The game window losing or regaining the focus, as MonoGame's platform reports it.</summary>
        public void Focus(bool focused)
        {
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            platform.GetType().GetProperty("IsActive").SetValue(platform, focused);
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
            // Web and service callbacks still under way hand the game their textures in the frames that follow.
            Frames(15);
            Console.SetOut(console);
            Game.Dispose();
            // MonoGame shuts its sound system down with a game but still takes it for initialised.
            FieldInfo soundSystem = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            soundSystem.SetValue(null, Enum.ToObject(soundSystem.FieldType, 0));
        }
    }
}
