/*
 * Builds an XNA game base that adds content, screen, audio and debug components, re-raises the
 * phone's lifecycle events, and can turn on banner ads, game recommendations and Scoreloop. The
 * feature flags and their settings are read once in Initialize, so they must be set before it
 * runs. Changing them afterwards does not add or remove components. AdRefresh replaces the banner
 * with one built from a randomly chosen ad unit id. An ad error only sets a retry flag, and Update
 * refreshes the banner once its retry countdown has run out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Advertising.Mobile.Xna;
using Microsoft.Phone.Shell;
using MelraRel.WP7.GameFramework.XNA;
using Scoreloop.CoreSocial.API;
using MelraRel.WP7.GameFramework.UI;
using Microsoft.Advertising;

namespace MelraRel.WP7.GameFramework
{
    public abstract class AEGame : Game
    {
        // embedded/background content management
        internal EmbeddedContentManager EmbeddedContent { get; private set; }
        public BackgroundContentManager BackgroundContent { get; private set; }

        // screen management
        public ScreenManager Screens { get; private set; }

        // audio management
        public AudioManager AudioManager { get; private set; }

        public GraphicsDeviceManager Graphics { get; private set; }

        // debug
        public Debugger Debug { get; private set; }
        public bool DisplayFPS { get; set; }
        private FrameRateCounter frameRateCounter;

        // ads
        private const int AD_RETRY_TIMESPAN = 30;
        private bool adEnabled = false;
        private bool adAutoRefreshEnabled = true;
        private bool adRetry = false;
        /// <summary>
        /// The countdown starts at AD_RETRY_TIMESPAN, so an error in the first 30 seconds of game
        /// time waits out the rest of that time. Once it reaches zero it stays there until a retry
        /// happens, so a later error refreshes on the very next Update.
        /// </summary>
        private double timespanSinceLastAdRetry = AD_RETRY_TIMESPAN;
        private int adWidth = 480;
        private int adHeight = 80;
        /// <summary>
        /// Filled in Initialize by splitting AdUnitId on commas. For example "a,b" gives two ids,
        /// and each AdRefresh picks one at random.
        /// </summary>
        private string[] adUnitIds;
        public bool AdEnabled
        {
            get { return adEnabled; }
            set
            {
                // Only enabling is checked, so ApplicationId and AdUnitId must be assigned before
                // AdEnabled is set to true. Disabling never throws.
                if (value)
                {
                    if (string.IsNullOrEmpty(ApplicationId))
                    {
                        throw new Exception("Set up application id first.");
                    }
                    else if (string.IsNullOrEmpty(AdUnitId))
                    {
                        throw new Exception("Set up ad unit id first.");
                    }
                }
                adEnabled = value;
            }
        }
        public bool AdAutoRefreshEnabled
        {
            get { return adAutoRefreshEnabled; }
            set { adAutoRefreshEnabled = value; }
        }
        public int AdWidth
        {
            get { return adWidth; }
            set { adWidth = value; }
        }
        public int AdHeight
        {
            get { return adHeight; }
            set { adHeight = value; }
        }
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
        public DrawableAd BannerAd { get; set; }

        // recommend game manager
        public bool RecommendGameEnabled { get; set; }
        public string RecommendGameExceptionIds { get; set; }
        public string RecommendGameTypes { get; set; }
        public RecommendGameManager RecommendGame { get { return RecommendGameManager.Current; } }

        // game mode
        public GameMode[] GameModes { get; set; }
        public GameMode CurrentGameMode { get; set; }

        // leaderboard, achievements
        public Scoreloop.CoreSocial.API.ConfigurationBuilder ScoreloopConfig { get; set; }
        private bool scoreloopEnabled = false;
        public bool ScoreloopEnabled
        {
            get { return scoreloopEnabled; }
            set
            {
                // Enabling requires ScoreloopConfig to be assigned first. The client itself is
                // only created in Initialize.
                if (value && ScoreloopConfig == null)
                {
                    throw new Exception("Set up ScoreloopConfig first.");
                }
                this.scoreloopEnabled = value;
            }
        }
        public ScoreloopClient ScoreloopClient { get; private set; }

        // render
        public SpriteFont DefaultFont { get; set; }
        /// <summary>
        /// A translation by the zero vector, so this equals the identity matrix and leaves drawing
        /// unchanged.
        /// </summary>
        public static readonly Matrix DefaultMatrix = Matrix.CreateTranslation(Vector3.Zero);
        private Matrix globalMatrix = DefaultMatrix;
        public Matrix GlobalMatrix
        {
            get { return globalMatrix; }
            set { globalMatrix = value; }
        }

        #region Event

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        #endregion

        public AEGame()
        {
            // A one-mode default list keeps CurrentGameMode non-null until a subclass replaces
            // GameModes.
            this.GameModes = new GameMode[] { GameMode.Default };
            this.CurrentGameMode = this.GameModes[0];

            Graphics = new GraphicsDeviceManager(this);

            BackgroundContent = new BackgroundContentManager(this);
            EmbeddedContent = new EmbeddedContentManager(this);
            Screens = new ScreenManager(this);
            this.AudioManager = new AudioManager(this);

            // Each handler re-raises the service event through this class's matching event, so
            // games subscribe here instead of on the service.
            PhoneApplicationService.Current.Launching += new EventHandler<LaunchingEventArgs>(AEGame_Launching);
            PhoneApplicationService.Current.Activated += new EventHandler<ActivatedEventArgs>(AEGame_Activated);
            PhoneApplicationService.Current.Deactivated += new EventHandler<DeactivatedEventArgs>(AEGame_Deactivated);
            PhoneApplicationService.Current.Closing += new EventHandler<ClosingEventArgs>(AEGame_Closing);
        }

        protected override void Initialize()
        {
            // setup compoments
            this.Components.Add(BackgroundContent);
            this.Components.Add(Screens);
            this.Components.Add(this.AudioManager);

            Debug = new Debugger(this);
            this.Components.Add(Debug);

            // Read only here, so setting DisplayFPS after Initialize has no effect.
            if (DisplayFPS)
            {
                frameRateCounter = new FrameRateCounter(this);
                this.Components.Add(frameRateCounter);
            }

            if (AdEnabled)
            {
                // split ad unit ids
                adUnitIds = AdUnitId.Split(',');

                // must setup it before use, and initialize once only during whole process
                AdGameComponent.Initialize(this, ApplicationId);

                // This runs before the component is added. When BannerAd has not been assigned,
                // the else branch in AdRefresh creates the first banner.
                AdRefresh();

                this.Components.Add(AdGameComponent.Current);
            }

            if (RecommendGameEnabled)
            {
                string[] exceptionIds = new string[0];
                string[] recommendGameTypes = new string[0];
                // The guards keep an empty setting as an empty array, since splitting "" would
                // give one empty entry.
                if (!string.IsNullOrEmpty(this.RecommendGameExceptionIds))
                {
                    exceptionIds = this.RecommendGameExceptionIds.Split(',');
                }
                if (!string.IsNullOrEmpty(this.RecommendGameTypes))
                {
                    recommendGameTypes = this.RecommendGameTypes.Split(',');
                }
                RecommendGameManager.Initialize(this.GraphicsDevice, exceptionIds, recommendGameTypes);
            }

            if (ScoreloopEnabled)
            {
                ScoreloopClient = new ScoreloopClient(ScoreloopConfig);
            }

            // The base call initializes the components added above and then calls LoadContent.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The font comes from the embedded content manager rather than the game's Content.
            DefaultFont = EmbeddedContent.Load<SpriteFont>("default_font");

            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // Trace: 30 at start, minus 1/60 s per frame, reaches zero after about 1800 frames.
            // After that, a pending retry resets the countdown and refreshes once.
            if (timespanSinceLastAdRetry > 0)
            {
                timespanSinceLastAdRetry -= gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (adRetry)
            {
                timespanSinceLastAdRetry = AD_RETRY_TIMESPAN;
                adRetry = false;
                AdRefresh();
            }

            base.Update(gameTime);
        }

        private void AEGame_Launching(object sender, LaunchingEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null call.
            var tmp = Launching; if (tmp != null) { tmp(sender, e); }
        }

        private void AEGame_Activated(object sender, ActivatedEventArgs e)
        {
            var tmp = Activated; if (tmp != null) { tmp(sender, e); }
        }

        private void AEGame_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Navigation flags on the recommendation manager and on every screen are cleared
            // before subscribers hear of the deactivation.
            RecommendGameManager.navigating = false;
            if (Screens.Count > 0)
            {
                foreach (GameScreen screen in Screens.GetScreens())
                {
                    screen.Navigating = false;
                }
            }

            var tmp = Deactivated; if (tmp != null) { tmp(sender, e); }
        }

        private void AEGame_Closing(object sender, ClosingEventArgs e)
        {
            var tmp = Closing; if (tmp != null) { tmp(sender, e); }
        }

        public void AdRefresh()
        {
            // Relies on Initialize having run with ads enabled, because adUnitIds and
            // AdGameComponent.Current are set up there. Existing ads are removed so only one
            // banner remains.
            AdGameComponent.Current.RemoveAll();

            if (BannerAd != null)
            {
                DrawableAd oldBannerAd = BannerAd;
                // The ad is centred at the bottom of the back buffer. For example, a 480x800
                // buffer with a 480x80 ad gives x = (480-480)/2 = 0 and y = 800-80 = 720.
                BannerAd = AdGameComponent.Current.CreateAd(
                    adUnitIds[RandomManager.Current.Next(adUnitIds.Length)],
                    new Rectangle((Graphics.PreferredBackBufferWidth - this.adWidth)/2,
                        Graphics.PreferredBackBufferHeight - this.adHeight, this.adWidth, this.adHeight),
                    adAutoRefreshEnabled);

                // Appearance and location settings are carried over from the old banner. Copying
                // DisplayRectangle replaces the rectangle just computed with the old one.
                BannerAd.BorderColor = oldBannerAd.BorderColor;
                BannerAd.BorderEnabled = oldBannerAd.BorderEnabled;
                BannerAd.DisplayRectangle = oldBannerAd.DisplayRectangle;
                BannerAd.DropShadowEnabled = oldBannerAd.DropShadowEnabled;
                BannerAd.LocationLatitude = oldBannerAd.LocationLatitude;
                BannerAd.LocationLongitude = oldBannerAd.LocationLongitude;
                BannerAd.Visible = true;

                // The handler is attached to the new ad each time so errors on the replacement
                // banner also schedule a retry.
                BannerAd.ErrorOccurred += new EventHandler<AdErrorEventArgs>(BannerAd_ErrorOccurred);
            }
            else
            {
                BannerAd = AdGameComponent.Current.CreateAd(
                    adUnitIds[RandomManager.Current.Next(adUnitIds.Length)],
                    new Rectangle((Graphics.PreferredBackBufferWidth - this.adWidth) / 2,
                        Graphics.PreferredBackBufferHeight - this.adHeight, this.adWidth, this.adHeight),
                    adAutoRefreshEnabled);

                BannerAd.ErrorOccurred += new EventHandler<AdErrorEventArgs>(BannerAd_ErrorOccurred);
            }
        }

        /// <summary>
        /// Only sets the flag. The refresh itself happens in Update once timespanSinceLastAdRetry
        /// has reached zero, and repeated errors before then still give a single retry.
        /// </summary>
        private void BannerAd_ErrorOccurred(object sender, AdErrorEventArgs e)
        {
            // When encountering an ad-serving error, 
            // leverage an ad-refresh system so that 
            // it happens down the timeline.
            adRetry = true;
        }
    }
}
