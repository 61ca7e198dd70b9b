/*
 * Sets up and runs a Windows Phone XNA game on top of AEGame. The constructor sets timing,
 * display, ad and game-mode options and hooks the phone lifecycle events. Initialize builds the
 * Scoreloop client before base initialization runs, and LoadContent settles the sound setting and
 * registers sound effects. The lifecycle handlers share state through StateManager.Current.
 * Launching resets the score, counts launches and pushes a splash screen. Deactivated records a
 * paused state and the focused screen's name, then saves. Activated pushes a splash screen with
 * restore set, but only when no screens remain.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Network;
using Scoreloop.CoreSocial.API;
using MelraRel.WP7.GameFramework.UI;
using DoodleDash.Screens;
namespace DoodleDash
{
    public class DoodleDashGame : AEGame
    {
        /// <summary>
        /// Set true only by the Activated handler when the screen list is empty, and false on a
        /// fresh launch.
        /// </summary>
        public bool restore;

        /// <summary>
        /// Set true on launch; nothing in this class clears it.
        /// </summary>
        public bool training;

        /// <summary>
        /// Static with a private setter, so only InitializeScoreLoop assigns it.
        /// </summary>
        public static ScoreloopClient slClient { get; private set; }
        public DoodleDashGame()
        {
            Content.RootDirectory = "Content";

            // 333333 ticks is 33.3333 ms, so with a fixed time step Update targets about 30 calls
            // per second.
            TargetElapsedTime = TimeSpan.FromTicks(333333);

            Graphics.IsFullScreen = true;

            IsFixedTimeStep = true;

            DisplayFPS = false;

            ApplicationId = "YOUR_APPLICATION_ID";

            AdUnitId = "YOUR_AD_UNIT_ID";

            AdEnabled = true;

            RecommendGameExceptionIds = "AeDoodleDash";

            RecommendGameEnabled = true;

            RecommendGameTypes = "Gambling";

            GameModes = new GameMode[] { 
                new GameMode(1,"Classis",Order.DESC,ScoreFormat.INT)
                };

            CurrentGameMode=GameModes[0];

            // While the game is inactive, the XNA loop sleeps up to one second between frames.
            InactiveSleepTime = TimeSpan.FromSeconds(1.0f);
            
            // The handlers are attached in the constructor so they are in place for lifecycle
            // events raised later.
            PhoneApplicationService.Current.Launching += new EventHandler<LaunchingEventArgs>(DoodleDashGame_Launching);
            PhoneApplicationService.Current.Closing += new EventHandler<ClosingEventArgs>(DoodleDashGame_Closing);
            PhoneApplicationService.Current.Activated += new EventHandler<ActivatedEventArgs>(DoodleDashGame_Activated);
            PhoneApplicationService.Current.Deactivated += new EventHandler<DeactivatedEventArgs>(DoodleDashGame_Deactivated);
        }

        protected override void Initialize()
        {
            // Called before base.Initialize so slClient and ScoreloopEnabled are already set when
            // base initialization runs.
            InitializeScoreLoop();
            base.Initialize();
        }


        protected override void LoadContent()
        {
            // If another music source holds the player, sounds are forced off, overwriting any
            // saved choice. Otherwise a stored preference is kept, and the value defaults to true
            // only when none exists.
            if (!MediaPlayer.GameHasControl)
            {
                StateManager.Current.SetState<bool>("IsPlaySounds", false);
            }
            else
            {
                if (!StateManager.Current.HasState("IsPlaySounds"))
                {
                    StateManager.Current.SetState<bool>("IsPlaySounds", true);
                }
            }

            // The flag is copied into the manager before the effects are registered. Keys differ
            // from asset paths, e.g. "Doodle_Dea" loads "Audios\\dea".
            AudioManager.Current.IsPlaySounds = StateManager.Current.GetState<bool>("IsPlaySounds");
            AudioManager.Current.AddSoundEffect("Button_Click", Content.Load<SoundEffect>("Audios\\buttonClick"));
            AudioManager.Current.AddSoundEffect("Doodle_Dea", Content.Load<SoundEffect>("Audios\\dea"));
            AudioManager.Current.AddSoundEffect("Main_Music", Content.Load<SoundEffect>("Audios\\doodle dash music"));
            AudioManager.Current.AddSoundEffect("Doodle_Jump", Content.Load<SoundEffect>("Audios\\jump"));
            AudioManager.Current.AddSoundEffect("GetLife", Content.Load<SoundEffect>("Audios\\getLife"));
            AudioManager.Current.AddSoundEffect("GetStar", Content.Load<SoundEffect>("Audios\\getStar"));
            AudioManager.Current.AddSoundEffect("GetObs", Content.Load<SoundEffect>("Audios\\getObs"));
            AudioManager.Current.AddSoundEffect("Doodle_Wudi", Content.Load<SoundEffect>("Audios\\wudi"));
            AudioManager.Current.AddSoundEffect("DeaOfRunning", Content.Load<SoundEffect>("Audios\\dea of running"));
            AudioManager.Current.AddSoundEffect("DeaOfJump", Content.Load<SoundEffect>("Audios\\dea of jump"));
            AudioManager.Current.AddSoundEffect("Down", Content.Load<SoundEffect>("Audios\\down"));

            base.LoadContent();
        }

        protected override void UnloadContent() { }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clears to a solid colour each frame before base.Draw draws on top.
            GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);
        }

        void DoodleDashGame_Launching(object sender, LaunchingEventArgs e)
        {
            // A fresh launch always starts from MenuScreen with score 0 and the first game mode.
            StateManager.Current.SetState<string>("FocusScreen", "MenuScreen");
            StateManager.Current.SetState<int>("Score", 0);
            int launchCount = StateManager.Current.GetState<int>("LaunchCount");
            // Pre-increment stores the new count, e.g. a stored 3 becomes 4.
            StateManager.Current.SetState<int>("LaunchCount", ++launchCount);
            StateManager.Current.SetState<GameMode>("Mode", GameModes[0]);
            restore = false;
            training = true;
            Screens.AddScreen(new SplashScreen());
        }
        void DoodleDashGame_Activated(object sender, ActivatedEventArgs e)
        {
            // If screens still exist in memory, activation changes nothing; only an empty list
            // triggers the restore path.
            if (Screens.Count == 0)
            {
                restore = true;
                Screens.AddScreen(new SplashScreen());
            }
        }
        void DoodleDashGame_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // A game that has ended stays Gameover rather than being marked paused.
            if (StateManager.Current.GetState<GameState>("GameState") != GameState.Gameover)
            {
                StateManager.Current.SetState<GameState>("GameState", GameState.Pause);
            }
            // Stores the focused screen's class name, falling back to "MenuScreen" when none has
            // focus, and Save then persists all state.
            if (Screens.FocusScreen != null)
            {
                StateManager.Current.SetState<string>("FocusScreen", Screens.FocusScreen.GetType().Name);
            }
            else
            {
                StateManager.Current.SetState<string>("FocusScreen", "MenuScreen");
            }
            StateManager.Current.Save();
        }
        void DoodleDashGame_Closing(object sender, ClosingEventArgs e)
        {
            // Closing only stops sound and does not save, unlike Deactivated.
            AudioManager.Current.StopSoundEffect();
        }
        public void InitializeScoreLoop()
        {
            ScoreloopConfig = new ConfigurationBuilder();

            ScoreloopConfig.SetGame("DOODLE DASH",
                                    1,
                                    0,
                                    "YOUR_SCORELOOP_GAME_ID",
                                    "YOUR_SCORELOOP_GAME_SECRET",
                                    "EHX");

            ScoreloopConfig.SetPublisher("Sample Studio", "", "http://www.sample-studio.example/");
            ScoreloopConfig.SetDescription("In this game you play a running people.");
            // The client is built from the finished configuration, and only then is
            // ScoreloopEnabled turned on.
            slClient = new ScoreloopClient(this.ScoreloopConfig);
            this.ScoreloopEnabled = true;

        }
    }
}
