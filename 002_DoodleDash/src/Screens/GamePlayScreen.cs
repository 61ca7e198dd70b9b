/*
 * Runs one round of an endless side-scrolling runner: LoadContent builds terrain, obstacle, pickup
 * and HUD sprites on layers, and each Update steps a Start, Playing, Pause and Gameover state
 * machine. Most round state lives in StateManager under string keys, so the touch handlers, the
 * Doodle sprite (which receives this screen) and the pause screen share the same flags. At the end
 * of every Update the doodle and all position lists are copied into StateManager, and LoadContent
 * reads them back when the game's restore flag is set. Distance travelled drives the score,
 * speed-ups, pickup spacing and obstacle patterns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using DoodleDash.Sprites;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using Background = DoodleDash.Sprites.Background;

namespace DoodleDash.Screens
{
    public class GamePlayScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Three scrolling backdrops, created after the restore branch in LoadContent; afterwards
        /// only their Enabled flag is touched, by Pause.
        /// </summary>
        private Background background1, background2, background3;
        /// <summary>
        /// Public so the Doodle, which is handed this screen, can reach them. Pieces 1 to 6 are the
        /// ground types chained at random; terrian8 carries the opening tutorial stretch and
        /// terrian9 is attached once after it to join the generated chain. Each set keeps a
        /// Positions list with one entry per placed copy.
        /// </summary>
        public Terrain terrian1, terrian2, terrian3, terrian4, terrian5, terrian6, terrian8, terrian9;
        /// <summary>
        /// Polled only while the HasHandObs key is set; it is built with 1.5 in LoadContent, and
        /// when its Run call reports true Update clears DoodleWudi and HasHandObs together.
        /// </summary>
        private TimeContrl timeControl;//碰到障碍后无敌时间控制
        /// <summary>
        /// Drives star invincibility (HasHandObs false); it is built with 3, matching the
        /// three-step countdown that Wuditime starts from when three stars are collected.
        /// </summary>
        private TimeContrl wudiControl;//获得星星后无敌时间控制
        /// <summary>
        /// Ten icons. Update switches on the first Lifes of them, ObsDetectCollision hides the one
        /// at index Lifes minus one on a hit, and a life pickup switches on the one at index Lifes.
        /// </summary>
        private Label[] icon_label;//生命数量显示
        /// <summary>
        /// HandObsType chooses among the three obstruction sets for every placement; obstructions2
        /// is only chosen when the caller passes true.
        /// </summary>
        private Obstruction obstructions;//障碍
        private Obstruction obstructions1;
        private Obstruction obstructions2;
        /// <summary>
        /// Life pickups on the track, held as one position list; HandleObstruction appends
        /// positions in gaps and a contact removes the touched ones.
        /// </summary>
        private Life lifes;//生命
        //元素所在的Layer
        private Layer BackGroundLayer;
        private Layer DoodleLayer;
        private Layer ObstructionLayer;
        private Layer LifeLayer;
        private Layer ButtonLayer;
        private Layer TerrianLayer;
        private Layer StarLayer;
        private Layer MessageLayer;
        /// <summary>
        /// Set during a hit so that one continuous contact grants hit invincibility once; when a
        /// set later reports no contact the GetObs sound plays and the flag clears.
        /// </summary>
        private bool hasObstruct;//是否碰到了障碍
        /// <summary>
        /// One-shot flag: it is set while the doodle touches a life, and the Lifes count rises on
        /// the first frame without contact, so one pickup adds exactly one life.
        /// </summary>
        private bool hasGetLife;//是否获得了生命
        /// <summary>
        /// Works like hasGetLife: GetStarNum rises on the first frame after contact with a star
        /// ends.
        /// </summary>
        private bool hasGetStar;//是否获得了Star
        /// <summary>
        /// Guards the leaderboard save so the Gameover branch writes a single record per screen
        /// instance even though that branch runs every frame.
        /// </summary>
        private bool gameDataSaved;
        private SpriteFont mainFont;
        public int DeayTerrianHigh;//doodle当前所在的terrian的高度
        private Doodle doodle;//涂鸦
        private Star star;//星星
        private FlyingEffect getStar;//获取星星时的飞行特效
        /// <summary>
        /// Three collected-star slots at the top right; they are filled from index 2 leftwards and
        /// cleared when the third star starts invincibility.
        /// </summary>
        private Label[] starLabel;
        private BackgroundContentManager bgContentManager;
        private Texture2D gameoverTexture;//Gameover的图片
        /// <summary>
        /// Countdown digits for star invincibility; Draw shows them only while the value is at
        /// least 1.
        /// </summary>
        private ImageNumbers Wuditime;//无敌状态计数框
        /// <summary>
        /// Period timer for the countdown: each time its Run call reports true during star
        /// invincibility, Wuditime drops by one.
        /// </summary>
        private TimeContrl MarkWuDitime;//控制WuDiTimer的更新时间
        /// <summary>
        /// The best entry for the current mode; it may be null when the leaderboard has none, and
        /// the new-record check tests for that before reading Score.
        /// </summary>
        private GameData highest;//当前最高数据
        /// <summary>
        /// Score display fed with Journey divided by 10; it is drawn directly in Draw over all
        /// layers rather than through a layer.
        /// </summary>
        private ImageNumbers imageNum;
        private Button Btn_Pause;
        /// <summary>
        /// Set by Pause(true) and cleared by Pause(false); it keeps the Pause case in Update from
        /// requesting another pause popup on every frame.
        /// </summary>
        private bool isPuaseScreenShown;
        private Label jumpTipsMsg;//轻触以开始
        private Label hodjumpTipsMsg;//长按以开始跳跃高度
        /// <summary>
        /// Local copy of the LastTerrian key, reloaded at the top of each placement pass; values 1
        /// to 6 name the piece type appended last.
        /// </summary>
        private int lastTerrian;//最后一个Terrian，保存
        /// <summary>
        /// Shared out-buffer for every DetectCollision call; each call overwrites it, so its
        /// contents are read right after the call that filled them.
        /// </summary>
        private Vector2[] collisionPositions;//碰撞位置
        #endregion
        #region Initialization
        public GamePlayScreen()
            : base()
        {
        }
        /// <summary>
        /// Initialize the screen, setup input gesture types.
        /// </summary>
        public override void Initialize()
        {
            // Initialize screen gestures
            this.EnabledGestures = GestureType.Tap | GestureType.DoubleTap | GestureType.Hold;

            base.Initialize();

            // The banner rectangle is set after base initialization; Pause(false) sets the same
            // rectangle again when play resumes.
            if ((this.Context as DoodleDashGame).BannerAd != null)
            {
                (this.Context as DoodleDashGame).BannerAd.DisplayRectangle = new Rectangle(0, 0, Config.AD_WIDTH, Config.AD_HEIGHT);
            }
        }
        /// <summary>
        /// Load content and setup the gameplay screen.
        /// </summary>
        protected override void LoadContent()
        {
            // Every sprite below loads through the game's background content manager, so all of
            // them share that manager's content.
            bgContentManager = (this.Context as DoodleDashGame).BackgroundContent;

            // The best score for the current mode is read once per screen; a run that passes it
            // shows the new-record message.
            GameMode currentMode = StateManager.Current.GetState<GameMode>("Mode");
            highest = Leaderboard.Current.GetHighest(currentMode);

            // Screen-wide touch drives the jump: a press starts it and a release ends the rising
            // phase.
            this.Pressed += new EventHandler<TouchEventArgs>(GamePlayScreen_Pressed);
            this.Released += new EventHandler<TouchEventArgs>(GamePlayScreen_Released);
            // The hardware back key is routed to the pause popup instead of leaving the screen.
            this.BackKeyPressed += new EventHandler<System.ComponentModel.CancelEventArgs>(GamePlayScreen_BackKeyPressed);

            // Score digits at (510, 25); Update overwrites Numbers with Journey divided by 10 on
            // every main-phase frame.
            imageNum = new ImageNumbers();
            imageNum.Texture = Get<Texture2D>("Shared", "Figure");
            imageNum.Position = new Vector2(510, 25);
            imageNum.Numbers = 0;
            imageNum.Margin = new Vector2(30, 0);

            // Only the texture is set here; Numbers and Position are assigned when star
            // invincibility begins.
            Wuditime = new ImageNumbers();
            Wuditime.Texture = Get<Texture2D>("Shared", "Figure1");

            // ZIndex ranks the layers from backgrounds at 0 through lives 1, terrain 2,
            // obstructions 3, stars 4, doodle 5 and button 6 up to messages at 7; the AddLayer
            // calls further down use a different order.
            BackGroundLayer = new Layer{ZIndex = 0};
            DoodleLayer = new Layer{ZIndex = 5};
            ObstructionLayer = new Layer {ZIndex = 3};
            StarLayer = new Layer { ZIndex = 4 };
            LifeLayer = new Layer { ZIndex = 1 };
            ButtonLayer = new Layer {ZIndex = 6};
            TerrianLayer = new Layer { ZIndex = 2 };
            MessageLayer = new Layer { ZIndex = 7 };
            // terrian1 loads "dimian2" and terrian2 loads "dimian1"; keep that pairing when
            // editing, because the rest of the screen refers to pieces by field number, including
            // per-type heights and snap offsets.
            terrian1 = new Terrain(bgContentManager,"dimian2");
            terrian2 = new Terrain(bgContentManager,"dimian1");
            terrian3 = new Terrain(bgContentManager,"dimian3");
            terrian4 = new Terrain(bgContentManager,"dimian4");
            terrian5 = new Terrain(bgContentManager,"dimian5");
            terrian6 = new Terrain(bgContentManager,"dimian6");
            terrian8 = new Terrain(bgContentManager,"dimian8");
            terrian9 = new Terrain(bgContentManager, "dimian9");

            //提示语
            jumpTipsMsg = new Label();
            jumpTipsMsg.Name = "jumptip";
            jumpTipsMsg.Background = bgContentManager.Get<Texture2D>("Shared", "TapToJump");
            jumpTipsMsg.Position = new Vector2(283, 200);
            jumpTipsMsg.Visible = false;
            MessageLayer.AddChild(jumpTipsMsg);
            hodjumpTipsMsg = new Label();
            hodjumpTipsMsg.Name = "hodejumptips";
            hodjumpTipsMsg.Background = bgContentManager.Get<Texture2D>("Shared", "HoldToJump");
            hodjumpTipsMsg.Position = new Vector2(283, 200);
            hodjumpTipsMsg.Visible = false;
            MessageLayer.AddChild(hodjumpTipsMsg);
            TerrianLayer.AddChild(terrian1);
            TerrianLayer.AddChild(terrian2);
            TerrianLayer.AddChild(terrian3);
            TerrianLayer.AddChild(terrian4);
            TerrianLayer.AddChild(terrian5);
            TerrianLayer.AddChild(terrian6);
            TerrianLayer.AddChild(terrian8);
            TerrianLayer.AddChild(terrian9);

            star = new Star(bgContentManager);
            StarLayer.AddChild(star);

            // Slot X is 752 minus (2 minus i) label widths: with 40-pixel labels the slots sit at
            // 672, 712 and 752, so slot 2 is the rightmost and is filled first.
            starLabel = new Label[3];
            for (int i = 0; i < 3; i++)
            {
                starLabel[i] = new Label();
                starLabel[i].Background = Get<Texture2D>("Shared", "Xin");
                starLabel[i].Position = new Vector2(752 - (2 - i) * starLabel[i].Width, 80);
                starLabel[i].Visible = false;
                StarLayer.AddChild(starLabel[i]);
            }
            // The flight end point given here is rewritten before each Play so the collected star
            // flies to the next free slot.
            getStar = new FlyingEffect(bgContentManager, "Xin", new Vector2(752, 100));
            StarLayer.AddChild(getStar);

            // Three obstruction sets, each one sprite holding many positions; HandObsType decides
            // which set receives each new obstacle.
            obstructions = new Obstruction(bgContentManager,"Zhangai");
            obstructions1 = new Obstruction(bgContentManager, "Zhangai1");
            obstructions2 = new Obstruction(bgContentManager, "Zhangai3");
            ObstructionLayer.AddChild(obstructions);
            ObstructionLayer.AddChild(obstructions1);
            ObstructionLayer.AddChild(obstructions2);

            lifes = new Life(bgContentManager);
            LifeLayer.AddChild(lifes);
            gameoverTexture = Get<Texture2D>("Shared", "Message_Gameover");
            mainFont = bgContentManager.Get<SpriteFont>("Shared", "mainFont");
            // The doodle receives this screen, which lets it reach the public terrain fields and
            // FindNextTerrain.
            doodle = new Doodle(bgContentManager, this);
            DoodleLayer.AddChild(doodle);

            AddLayer(BackGroundLayer);
            AddLayer(DoodleLayer);
            AddLayer(ObstructionLayer);
            AddLayer(LifeLayer);
            AddLayer(ButtonLayer);
            AddLayer(TerrianLayer);
            AddLayer(StarLayer);
            AddLayer(MessageLayer);
            // Periods 1.5, 3 and 1 are fixed here and Update polls each with the frame's elapsed
            // time. Example: star invincibility sets the countdown to 3, MarkWuDitime lowers it to
            // 2 and then 1, and wudiControl ends DoodleWudi, after which Draw stops showing the
            // digits.
            timeControl = new TimeContrl(1.5f);
            wudiControl = new TimeContrl(3f);
            MarkWuDitime = new TimeContrl(1f);
            // A fresh round seeds every key listed below; a restored round keeps the saved keys
            // and copies the saved sprite state back onto the new sprites.
            if (!(this.Context as DoodleDashGame).restore)
            {
                // Start makes the first Update place the doodle and move on to Playing.
                StateManager.Current.SetState<GameState>("GameState", GameState.Start);
                StateManager.Current.SetState<bool>("Pressed", false);
                StateManager.Current.SetState<int>("Score", 0);
                // Initial ground speed with Direction -1, so the world scrolls left; the distance
                // odometers use the absolute product of the two X values, so the sign does not
                // matter to them.
                StateManager.Current.SetState<Vector2>("Speed",new Vector2(Config.INITIAL_GROUND_SPEED, 0));
                StateManager.Current.SetState<Vector2>("Direction", new Vector2(-1, 0));
                // Counts the speed-ups done; the next one is due once Journey reaches
                // (SpeedUpTimes + 1) times DISTANCE_PER_ACCELERATION.
                StateManager.Current.SetState<int>("SpeedUpTimes", 0);
                StateManager.Current.SetState<int>("SceneSwitchTimes", 0);
                StateManager.Current.SetState<float>("Journey", 0);
                // Three lives to start; at most ten can be shown as icons.
                StateManager.Current.SetState<int>("Lifes", 3);
                // SuperObstructionDistance, SuperObstructionIndex (-1 meaning no combination
                // chosen) and SuperObstructionPart track the terrian3 obstacle combinations placed
                // by HandleObstruction.
                StateManager.Current.SetState<float>("SuperObstructionDistance", 0);
                StateManager.Current.SetState<int>("SuperObstructionIndex", -1);
                StateManager.Current.SetState<int>("SuperObstructionPart", 0);
                StateManager.Current.SetState<Vector2>("SuperObstructionTerrian", Vector2.Zero);
                // Height of the piece under the doodle; the jump height limit in Update is
                // measured from it.
                StateManager.Current.SetState<int>("DoodleTerrianHigh", 0);
                StateManager.Current.SetState<bool>("NowTerrian", false);
                StateManager.Current.SetState<bool>("DeayOfFall", false);
                StateManager.Current.SetState<float>("LifeDistance", 0);
                StateManager.Current.SetState<float>("StarDistance", 0);
                StateManager.Current.SetState<bool>("DoodleWudi", false);
                StateManager.Current.SetState<bool>("ObsTerrian", false);
                StateManager.Current.SetState<bool>("DeayOfJump", false);
                // Name of the last piece type touched; once the doodle passes the first copy of
                // that type, NowTerrian clears and WillLeaveTerrian can fire.
                StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian1");
                // Stars collected toward invincibility; reaching three triggers it and resets this
                // to 0.
                StateManager.Current.SetState<int>("GetStarNum", 0);
                StateManager.Current.SetState<bool>("HasHandObs", false);
                // Arrived gates the star HUD update in Update, which clears it after acting once.
                StateManager.Current.SetState<bool>("Arrived", false);
                StateManager.Current.SetState<bool>("Pause", false);
                StateManager.Current.SetState<int>("LastTerrian", 0);
                StateManager.Current.SetState<bool>("JumpIng", false);
                StateManager.Current.SetState<bool>("WillGun", false);
                // Keeps the new-record message to at most once per round.
                StateManager.Current.SetState<bool>("HasShowNewRecord", false);
                StateManager.Current.SetState<bool>("HasAddTerrian", false);
                StateManager.Current.SetState<bool>("FirstTerrian", false);
            }
            else
            {
                //恢复当前屏幕的状态
                if (StateManager.Current.GetState<GameState>("GameState") != GameState.Gameover)
                {
                    // A restored round that was not over resumes paused, so the Pause case opens
                    // the pause screen before play continues.
                    StateManager.Current.SetState<GameState>("GameState", GameState.Pause);
                }
                // Doodle motion and jump-curve values come back from the keys that Update writes
                // at the end of every frame; each key name here must match the one written there.
                doodle.Change(StateManager.Current.GetState<DoodleState>("DoodleState"));
                doodle.Position = StateManager.Current.GetState<Vector2>("DoodlePosition");
                doodle.Speed = StateManager.Current.GetState<float>("DoodleSpeed");
                doodle.Direction = StateManager.Current.GetState<Vector2>("DoodleDirection");
                doodle.CurrentFrame = new Point(StateManager.Current.GetState<int>("DoodleCurrentFrameX"), 0);
                doodle.t = StateManager.Current.GetState<float>("DoodleJump_T");
                doodle.record_t = StateManager.Current.GetState<float>("DoodleJump_RecordT");
                doodle.referenceSpeed = StateManager.Current.GetState<Vector2>("DoodleReferenceSpeed");
                doodle.referencePosition = StateManager.Current.GetState<Vector2>("DoodleReferencePosition");
                // Whole position lists are assigned back, so pieces, pickups and obstacles
                // reappear where they were when the snapshot was taken.
                lifes.Positions = StateManager.Current.GetState<List<Vector2>>("LifesPositionList");

                terrian1.Positions = StateManager.Current.GetState<List<Vector2>>("Terrian1PositionList");
                terrian2.Positions = StateManager.Current.GetState<List<Vector2>>("Terrian2PositionList");
                terrian3.Positions = StateManager.Current.GetState<List<Vector2>>("Terrian3PositionList");
                terrian4.Positions = StateManager.Current.GetState<List<Vector2>>("Terrian4PositionList");
                terrian5.Positions = StateManager.Current.GetState<List<Vector2>>("Terrian5PositionList");
                terrian6.Positions = StateManager.Current.GetState<List<Vector2>>("Terrian6PositionList");
                terrian8.Positions = StateManager.Current.GetState<List<Vector2>>("Terrian8PositionList");
                terrian9.Positions = StateManager.Current.GetState<List<Vector2>>("Terrian9PositionList");
                obstructions.Positions = StateManager.Current.GetState<List<Vector2>>("ObstructionsPositionList");
                obstructions1.Positions = StateManager.Current.GetState<List<Vector2>>("ObstructionsPositionList1");
                obstructions2.Positions = StateManager.Current.GetState<List<Vector2>>("ObstructionsPositionList2");
                
                // Arrived is set so the first main-phase Update redraws the collected-star slots,
                // or starts invincibility if three stars were held.
                StateManager.Current.SetState<bool>("Arrived", true);

                //取出被保存的速度并复制给terrain
                Vector2 speed = StateManager.Current.GetState<Vector2>("Speed");
                // Only the eight terrain sets take the saved X speed here; Update also re-speeds
                // all eight together whenever the speed rises.
                terrian1.Speed = speed.X;
                terrian2.Speed = speed.X;
                terrian3.Speed = speed.X;
                terrian4.Speed = speed.X;
                terrian5.Speed = speed.X;
                terrian6.Speed = speed.X;
                terrian8.Speed = speed.X;
                terrian9.Speed = speed.X;
            }

            // Backgrounds are built after the restore branch, so they start from their initial
            // settings in both fresh and restored rounds.
            background1 = new Background(bgContentManager, "Bg_Game", new Vector2(0f, 0f), 0);
            BackGroundLayer.AddChild(background1);
            background2 = new Background(bgContentManager, "Bg_Hill", new Vector2(30f, 0f), 1);
            BackGroundLayer.AddChild(background2);
            background3 = new Background(bgContentManager, "Bg_Cloud", new Vector2(50f, 0f), 2);
            BackGroundLayer.AddChild(background3);

            // Pressing swaps in the lit texture; releasing restores it and opens the pause popup
            // when the round is Playing.
            Btn_Pause = new Button();
            Btn_Pause.Background = Get<Texture2D>("Shared", "Button_Pause");
            Btn_Pause.Visible = true;
            Btn_Pause.Position = new Vector2(724, 2);
            Btn_Pause.Pressed += new EventHandler<MelraRel.WP7.GameFramework.TouchEventArgs>(Btn_Pause_Pressed);
            Btn_Pause.Released += new EventHandler<TouchEventArgs>(Btn_Pause_Released);
            ButtonLayer.AddChild(Btn_Pause);
            // Icon X is 4 plus (icon width minus 10) times i, so neighbours overlap by 10 pixels;
            // with a 40-pixel icon they sit at 4, 34, 64 and so on, at Y 78.
            icon_label = new Label[10];
            for (int i = 0; i < 10; i++)
            {
                icon_label[i] = new Label();
                icon_label[i].Background = bgContentManager.Get<Texture2D>("Shared", "icon_life");
                icon_label[i].Position = new Vector2(4 + ((bgContentManager.Get<Texture2D>("Shared", "icon_life").Width) - 10) * i, 78);
                icon_label[i].Visible = false;
                LifeLayer.AddChild(icon_label[i]);
            }
            // base.LoadContent runs last, after every layer and child has been created and added.
            base.LoadContent();
        }

        /// <summary>
        /// The back navigation is always cancelled, so the key never leaves this screen directly;
        /// it opens the pause popup only while Playing and otherwise just plays the click.
        /// </summary>
        void GamePlayScreen_BackKeyPressed(object sender, System.ComponentModel.CancelEventArgs e)
        {
                AudioManager.Current.PlaySoundEffect("Button_Click");
                e.Cancel = true;
                if (StateManager.Current.GetState<GameState>("GameState") == GameState.Playing)
                {
                    Popup(new GamePauseScreen(this));
                }
        }

        private void Btn_Pause_Released(object sender, TouchEventArgs e)
        {
            // The idle texture comes back first, so the button looks released even when no popup
            // opens.
            Btn_Pause.Background = Get<Texture2D>("Shared", "Button_Pause");
            if (StateManager.Current.GetState<GameState>("GameState") == GameState.Playing)
            {
                Popup(new GamePauseScreen(this));
            }
        }

        private void Btn_Pause_Pressed(object sender, TouchEventArgs e)
        {
            AudioManager.Current.PlaySoundEffect("Button_Click");
            Btn_Pause.Background = Get<Texture2D>("Shared", "Button_Pause_On");
            e.Cancel = true;
        }

        /// <summary>
        /// Ends the rising phase of a held jump. It acts only if a press set Pressed, then restarts
        /// the jump clock from the current position so the descent begins where the rise stopped.
        /// Update also calls it when the doodle reaches the height limit, so repeated releases are
        /// harmless.
        /// </summary>
        private void GamePlayScreen_Released(object sender, TouchEventArgs e)
        {
            if (StateManager.Current.GetState<bool>("Pressed"))
            {
                //以得到的速度的X方向为初始速度，Y方向为宵小值开始下降阶段
                doodle.t = 0;
                doodle.referencePosition = doodle.Position;
                StateManager.Current.SetState<bool>("Pressed", false);
            }
        }

        private void GamePlayScreen_Pressed(object sender, TouchEventArgs e)
        {
            // A jump starts only while Playing and only when ObsTerrian says the doodle is on the
            // ground; clearing ObsTerrian blocks further jumps until a landing sets it again.
            if (StateManager.Current.GetState<GameState>("GameState") == GameState.Playing)
            {
                if(StateManager.Current.GetState<bool>("ObsTerrian"))
                {
                    StateManager.Current.SetState<bool>("ObsTerrian",false);
                // FirstPressed records the tutorial tap; Pressed marks a hold in progress for the
                // release handler and the height-limit check.
                StateManager.Current.SetState<bool>("FirstPressed", true);
                StateManager.Current.SetState<bool>("Pressed", true);
                // JumpTime counts presses but stops at 3: 0, 1, 2, 3 and then it stays; Update
                // treats 2 or 3 as a later jump that may count as the hold-to-jump step.
                int i = StateManager.Current.GetState<int>("JumpTime");
                if (i <= 2)
                {
                    StateManager.Current.SetState<int>("JumpTime", ++i);
                }
                AudioManager.Current.PlaySoundEffect("Doodle_Jump", false);
                //记录时间，转入随时间变化阶段
                doodle.Jump();
                }
            }
        }
        #endregion
        #region Update and Draw
        /// <summary>
        /// Updates the state of the game.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            // Set on a speed-up frame; HandleObstruction, with its placement and collision work,
            // is then skipped for that frame.
            bool flag = false;
            AudioManager.Current.StopSoundEffect("Main_Music");
            // Each case ends in break, so every state reaches the snapshot and base.Update below.
            switch (StateManager.Current.GetState<GameState>("GameState"))
            {
                case GameState.Start:
                    // Start places the doodle at the fixed run X and the lowest Y and sets it
                    // running before switching to Playing.
                    doodle.Position=new Vector2(Config.DOODLE_X, Config.DOODLE_MAX_Y);
                    doodle.Change(DoodleState.Running);
                    // If both tutorial steps are already recorded the initial terrain chain is
                    // built at once; otherwise tutorial tracking restarts with jumping allowed.
                    if (StateManager.Current.GetState<bool>("FirstPressed") && StateManager.Current.GetState<bool>("FirstHigherPressed"))
                    {
                        HandleTerrian();
                    }
                    else
                    {
                        StateManager.Current.SetState<bool>("FirstPressed", false);
                        StateManager.Current.SetState<bool>("FirstPressed", false);
                        // JumpTime starts again from 0 and ObsTerrian lets the first tap jump
                        // straight away.
                        StateManager.Current.SetState<int>("JumpTime", 0);
                        StateManager.Current.SetState<bool>("ObsTerrian", true);
                    }
                    StateManager.Current.SetState<GameState>("GameState", GameState.Playing);
                    break;
                case GameState.Playing:
                    // Tutorial phase: it lasts until both the tap step (FirstPressed) and the
                    // hold-to-jump step (FirstHigherPressed) are done.
                    if (!StateManager.Current.GetState<bool>("FirstPressed") || !StateManager.Current.GetState<bool>("FirstHigherPressed"))
                    {
                        // terrian8 gets at most two copies, one per frame: the first at x 0 on the
                        // bottom edge, the second 5 pixels short of a full width further right so
                        // the two overlap. Example: with width 400 the second copy starts at 395.
                        if (terrian8.Positions.Count == 0)
                        {
                            terrian8.Positions.Add(new Vector2(0, height-terrian8.Height));
                        }
                        else if (terrian8.Positions.Count <= 1)
                        {
                            terrian8.Positions.Add(terrian8.Positions[terrian8.Positions.Count - 1] + new Vector2(terrian8.Width-5, 0));
                        }
                        // Before the first tap only the tap tip shows.
                        if (!StateManager.Current.GetState<bool>("FirstPressed"))
                        {
                            jumpTipsMsg.Visible = true;
                            hodjumpTipsMsg.Visible = false;
                        }
                        // After the first tap, once the doodle is running again, the hold tip
                        // replaces it and jumping is re-enabled.
                        if (StateManager.Current.GetState<bool>("FirstPressed") && doodle.State == DoodleState.Running && !StateManager.Current.GetState<bool>("FirstHigherPressed"))
                        {
                            jumpTipsMsg.Visible = false;
                            hodjumpTipsMsg.Visible = true;
                            StateManager.Current.SetState<bool>("ObsTerrian", true);
                        }
                        // During the tutorial the doodle counts as standing on terrian8, so the
                        // jump limit below is measured from terrian8's height.
                        StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian8.Height);
                        StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian8");
                        StateManager.Current.SetState<bool>("NowTerrian", true);
                    }
                    else
                    {
                        // After the tutorial both tips hide; terrian9 is attached once after the
                        // last terrian8 copy with the same 5-pixel overlap, then the initial chain
                        // is built once, since HandleTerrian sets FirstTerrian.
                        jumpTipsMsg.Visible = false;
                        hodjumpTipsMsg.Visible = false;
                        if (!StateManager.Current.GetState<bool>("HasAddTerrian9"))
                        {
                            terrian9.Positions.Add(terrian8.Positions[terrian8.Positions.Count - 1] + new Vector2(terrian8.Width-5, 0));
                            StateManager.Current.SetState<bool>("HasAddTerrian9", true);
                        }
                        if (!StateManager.Current.GetState<bool>("FirstTerrian"))
                        {
                            HandleTerrian();
                        }
                    }

                    // A hold counts as learned only on a second or later jump, and only if the
                    // doodle climbs to the limit while still pressed. The limit is 290 minus
                    // (DoodleTerrianHigh minus TERRIAN1OR3_HIGH); Y grows downward, so standing on
                    // a piece 20 pixels taller than TERRIAN1OR3_HIGH gives 270.
                    if (StateManager.Current.GetState<int>("JumpTime") == 2 || StateManager.Current.GetState<int>("JumpTime") == 3)
                    {
                        //判断改变跳跃高度
                        if (doodle.Position.Y <= 290 - (StateManager.Current.GetState<int>("DoodleTerrianHigh") - Config.TERRIAN1OR3_HIGH) && StateManager.Current.GetState<bool>("Pressed"))
                        {
                            StateManager.Current.SetState<bool>("FirstHigherPressed", true);
                        }
                    }
                    // The same limit caps every held jump: reaching it while still pressed ends
                    // the rise as if the finger had lifted.
                    if (doodle.Position.Y <= 290 - (StateManager.Current.GetState<int>("DoodleTerrianHigh") - Config.TERRIAN1OR3_HIGH) && StateManager.Current.GetState<bool>("Pressed"))
                    {
                        GamePlayScreen_Released(this, TouchEventArgs.Empty);
                    }
                    // Local copies; speed may be raised and written back further down in this
                    // frame.
                    Vector2 speed = StateManager.Current.GetState<Vector2>("Speed");
                    Vector2 direction = StateManager.Current.GetState<Vector2>("Direction");
                    int speedUpTimes = StateManager.Current.GetState<int>("SpeedUpTimes");
                    int getStarNum = StateManager.Current.GetState<int>("GetStarNum");

                    // Main phase, entered once the tutorial is done and the terrian9 bridge has
                    // been added.
                    if (StateManager.Current.GetState<bool>("FirstPressed") && StateManager.Current.GetState<bool>("FirstHigherPressed") && StateManager.Current.GetState<bool>("HasAddTerrian9"))
                    {
                        //无敌计时器计时
                        if (StateManager.Current.GetState<bool>("HasHandObs"))
                        {
                            // Two invincibility sources: a hit (HasHandObs set) uses timeControl
                            // and ends both flags, while three stars use wudiControl plus the
                            // visible countdown.
                            if (StateManager.Current.GetState<bool>("DoodleWudi") && timeControl.Run(elapsedTime))
                            {
                                StateManager.Current.SetState<bool>("DoodleWudi", false);
                                StateManager.Current.SetState<bool>("HasHandObs", false);
                            }
                        }
                        else
                        {
                            if (StateManager.Current.GetState<bool>("DoodleWudi") && wudiControl.Run(elapsedTime))
                            {
                                StateManager.Current.SetState<bool>("DoodleWudi", false);
                            }
                            // While star invincibility lasts, each MarkWuDitime period lowers the
                            // countdown by one and refreshes its digits.
                            if (StateManager.Current.GetState<bool>("DoodleWudi") && MarkWuDitime.Run(elapsedTime))
                            {
                                int Numbers = Wuditime.Numbers;
                                Wuditime.Numbers = --Numbers;
                                Wuditime.Update();
                            }
                        }

                        // Distance scrolled this frame, never negative. Example: speed 400,
                        // direction -1 and a 0.033-second frame give 13.2.
                        float speed1 = Math.Abs(speed.X * direction.X * (float)elapsedTime.TotalSeconds);//鉴定为物体移动了的距离。。
                        // The same amount feeds four odometers: life spacing, star spacing, total
                        // Journey and super-obstacle spacing; HandleObstruction also adds placed
                        // piece widths to the first two.
                        float LifeDistance = StateManager.Current.GetState<float>("LifeDistance");
                        LifeDistance += speed1;
                        StateManager.Current.SetState<float>("LifeDistance", LifeDistance);

                        float StarDistance = StateManager.Current.GetState<float>("StarDistance");
                        StarDistance += speed1;
                        StateManager.Current.SetState<float>("StarDistance", StarDistance);

                        float journey = StateManager.Current.GetState<float>("Journey");
                        journey += speed1;
                        StateManager.Current.SetState<float>("Journey", journey);

                        float superObsDistance = StateManager.Current.GetState<float>("SuperObstructionDistance");
                        superObsDistance += speed1;
                        StateManager.Current.SetState<float>("SuperObstructionDistance", superObsDistance);

                        // The score is Journey divided by 10; passing the stored best shows a
                        // breathing NewRecord message, and HasChild keeps a second copy from being
                        // added.
                        if (highest != null && (journey / 10) > highest.Score && !StateManager.Current.GetState<bool>("HasShowNewRecord"))
                        {
                            if (!MessageLayer.HasChild("newrecordtip"))
                            {
                                MessageLayer.AddChild(new Message()
                                {
                                    Name = "newrecordtip",
                                    Background = bgContentManager.Get<Texture2D>("Shared", "NewRecord"),
                                    Position = new Vector2(253, 250),
                                    TransitionOnTime = TimeSpan.FromMilliseconds(1000),
                                    TransitionOffTime = TimeSpan.FromMilliseconds(1000),
                                    Animation = MessageAnimation.Breath
                                });
                            }

                            StateManager.Current.SetState<bool>("HasShowNewRecord", true);
                        }

                        //每2000距离，速度增加，最大为660
                        if (speed.X < Config.GROUND_SPEED_MAX && journey >= (speedUpTimes + 1) * Config.DISTANCE_PER_ACCELERATION)
                        {
                            // Steps fall due at Journey of D, 2D, 3D and so on, with D being
                            // DISTANCE_PER_ACCELERATION, at most one per frame; the cap is tested
                            // before adding, so the last step can carry speed past
                            // GROUND_SPEED_MAX by up to one increment.
                            flag = true;
                            speedUpTimes++;
                            StateManager.Current.SetState<int>("SpeedUpTimes", speedUpTimes);
                            speed = speed + new Vector2(Config.GROUND_SPEED_INCREMENT, 0);
                            // All eight terrain sets share one speed so placed pieces keep their
                            // spacing; the new value is stored for restore.
                            terrian1.Speed = speed.X;
                            terrian2.Speed = speed.X;
                            terrian3.Speed = speed.X;
                            terrian4.Speed = speed.X;
                            terrian5.Speed = speed.X;
                            terrian6.Speed = speed.X;
                            terrian8.Speed = speed.X;
                            terrian9.Speed = speed.X;
                            StateManager.Current.SetState<Vector2>("Speed", speed);
                        }

                        // Icons are only switched on here, for the first Lifes entries up to ten;
                        // they are hidden one at a time on hits.
                        int a = StateManager.Current.GetState<int>("Lifes");
                        for (int i = 0; i < a && i < icon_label.Length; i++)
                        {
                            icon_label[i].Visible = true;
                        }
                        // With three stars, once Arrived is set the slots clear, a three-step
                        // countdown starts at (752, 100), star invincibility begins, and the star
                        // count and Arrived reset.
                        if (getStarNum == 3)
                        {
                            //如果已经到达了屏幕之外
                            if (StateManager.Current.GetState<bool>("Arrived"))
                            {
                                AudioManager.Current.PlaySoundEffect("Doodle_Wudi", false);
                                foreach (Label label in starLabel)
                                {
                                    label.Visible = false;
                                }
                                // The countdown starts at 3 to match wudiControl's period of 3 and
                                // MarkWuDitime's period of 1.
                                Wuditime.Numbers = 3;
                                Wuditime.Position = new Vector2(752, 100);
                                Wuditime.Update();
                                StateManager.Current.SetState<bool>("DoodleWudi", true);
                                StateManager.Current.SetState<bool>("HasHandObs", false);
                                StateManager.Current.SetState<int>("GetStarNum", 0);
                                StateManager.Current.SetState<bool>("Arrived", false);

                            }
                        }
                        else
                        {
                            if (StateManager.Current.GetState<bool>("Arrived"))
                            {
                                // Fewer than three stars: slots are shown from the right. Example:
                                // getStarNum 2 shows slots 2 and 1.
                                for (int i = 0; i < getStarNum; i++)
                                {
                                    starLabel[2 - i].Visible = true;
                                }
                                StateManager.Current.SetState<bool>("Arrived", false);
                            }
                        }

                        // Placement and collision wait one frame whenever the speed has just
                        // risen.
                        if (!flag)
                        {
                            HandleObstruction();
                        }
                        imageNum.Numbers = (int)(StateManager.Current.GetState<float>("Journey") / 10);
                        imageNum.Update();
                        // WillLeaveTerrian reports true once each time the doodle leaves the
                        // ground; only on that frame is the next piece's height stored and
                        // compared with the current one, and a drop calls Gun.
                        if (WillLeaveTerrian())
                        {
                            StateManager.Current.SetState<int>("NextTerrianHigh", FindNextTerrain()[0]);
                            if (StateManager.Current.GetState<int>("DoodleTerrianHigh") > StateManager.Current.GetState<int>("NextTerrianHigh"))
                            {
                                doodle.Gun();
                            }
                        }
                    }
                    else
                    {
                        // Outside the main phase the ground height is pinned to TERRIAN1OR3_HIGH;
                        // during the tutorial the branch above rewrites it to terrian8's height
                        // before the next jump checks read it.
                        StateManager.Current.SetState<int>("DoodleTerrianHigh", Config.TERRIAN1OR3_HIGH);
                    }
                    break;
                case GameState.Pause:
                    // The flag is set through Pause, so the popup is requested only until the
                    // pause screen calls Pause(true).
                    if (!isPuaseScreenShown)
                    {
                        Popup(new GamePauseScreen(this));
                    }
                    break;
                case GameState.Gameover:
                    //Update New Record
                    if (!gameDataSaved)
                    {
                        // Saved once: the mode, the last nickname used for it (or "Player1" when
                        // there is none) and Journey divided by 10 as the score.
                        gameDataSaved = true;
                        GameMode gm = StateManager.Current.GetState<GameMode>("Mode");
                        string latestNickname = Leaderboard.Current.GetLatestNickname(gm);
                        GameData data = new GameData();
                        data.Mode = gm;
                        data.Nickname = "Player1";
                        if (!string.IsNullOrEmpty(latestNickname)) { data.Nickname = latestNickname; }
                        data.Score = (int)(StateManager.Current.GetState<float>("Journey") / 10);
                        Leaderboard.Current.Save(data);
                    }
                    //下滚动结束后，切换到game over界面
                    if (doodle.Position.Y >= 500|| StateManager.Current.GetState<DoodleState>("DoodleState")==DoodleState.Sitting)
                    {
                        // A sitting doodle waits until IsFrameLoop is false before leaving; a
                        // doodle that has dropped to Y 500 or lower leaves at once.
                        if (StateManager.Current.GetState<DoodleState>("DoodleState") == DoodleState.Sitting)
                        {
                            if(!doodle.IsFrameLoop)
                            Navigate(new GameOverScreen());
                        }
                        else
                        {
                            Navigate(new GameOverScreen());
                        }
                    }
                    break;
            }
            // Snapshot for restore, written on every frame in every state; LoadContent's restore
            // branch reads back the same keys.
            StateManager.Current.SetState<Vector2>("DoodlePosition", doodle.Position);
            StateManager.Current.SetState<float>("DoodleSpeed", doodle.Speed);
            StateManager.Current.SetState<Vector2>("DoodleDirection", doodle.Direction);
            StateManager.Current.SetState<DoodleState>("DoodleState", doodle.State);
            StateManager.Current.SetState<int>("DoodleCurrentFrameX", doodle.CurrentFrame.X);
            StateManager.Current.SetState<float>("DoodleJump_T", doodle.t);
            StateManager.Current.SetState<float>("DoodleJump_RecordT", doodle.record_t);
            StateManager.Current.SetState<Vector2>("DoodleReferenceSpeed", doodle.referenceSpeed);
            StateManager.Current.SetState<Vector2>("DoodleReferencePosition", doodle.referencePosition);
            StateManager.Current.SetState<List<Vector2>>("Terrian1PositionList", terrian1.Positions);
            StateManager.Current.SetState<List<Vector2>>("Terrian2PositionList", terrian2.Positions);
            StateManager.Current.SetState<List<Vector2>>("Terrian3PositionList", terrian3.Positions);
            StateManager.Current.SetState<List<Vector2>>("Terrian4PositionList", terrian4.Positions);
            StateManager.Current.SetState<List<Vector2>>("Terrian5PositionList", terrian5.Positions);
            StateManager.Current.SetState<List<Vector2>>("Terrian6PositionList", terrian6.Positions);
            StateManager.Current.SetState<List<Vector2>>("Terrian8PositionList", terrian8.Positions);
            StateManager.Current.SetState<List<Vector2>>("Terrian9PositionList", terrian9.Positions);
            StateManager.Current.SetState<List<Vector2>>("LifesPositionList", lifes.Positions);
            StateManager.Current.SetState<List<Vector2>>("ObstructionsPositionList", obstructions.Positions);
            StateManager.Current.SetState<List<Vector2>>("ObstructionsPositionList1", obstructions1.Positions);
            StateManager.Current.SetState<List<Vector2>>("ObstructionsPositionList2", obstructions2.Positions);
            // Layers and sprites update after the state logic, so they see this frame's speeds and
            // flags.
            base.Update(elapsedTime, totalTime);
        }

        /// <summary>
        /// Layers draw first and the countdown and score are drawn over them.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
            // The countdown shows only for star invincibility, not hit invincibility, and only
            // while it reads 1 or more.
            if (Wuditime.Numbers >=1&&StateManager.Current.GetState<bool>("DoodleWudi") &&!StateManager.Current.GetState<bool>("HasHandObs"))
                Wuditime.Draw(spriteBatch);
            imageNum.Draw(spriteBatch);
        }
        #endregion
        #region Handle input and other state
        /// <summary>
        /// Builds the first generated pieces after the bridge: five passes, the first placing
        /// terrian1, the rest a random type joined to the previous piece. The gap is speed times
        /// DOODLE_HALF_HANG_TIME times 0.001 times 1.2, or 1.1 above speed 500. Example: speed 400
        /// and a constant of 500 give 240.
        /// </summary>
        private void HandleTerrian()
        {
            float speed = StateManager.Current.GetState<Vector2>("Speed").X;
            float distance=0;
            if (speed > 500)
            {
                distance = speed * Config.DOODLE_HALF_HANG_TIME * 0.001f * 1.1f;
            }
            else
            {
                distance = speed * Config.DOODLE_HALF_HANG_TIME * 0.001f * 1.2f;
            }
            Random random = RandomManager.Current;
            // A pass that draws the same type as the previous piece hits continue, so fewer than
            // five pieces may be added.
            for (int i = 0; i < 5; i++)
            {
                // Star spacing and the last type are reread each pass because every pass writes
                // them back to StateManager.
                float starDistance = StateManager.Current.GetState<float>("StarDistance");
                lastTerrian = StateManager.Current.GetState<int>("LastTerrian");
                if (i == 0)
                {
                    // terrian1 follows the last terrian9 copy plus the gap, or starts at x 0 on
                    // the bottom edge if terrian9 has no copies.
                    if (StateManager.Current.GetState<bool>("HasAddTerrian9"))
                    {
                        if (terrian9.Positions.Count != 0)
                        {
                            terrian1.Positions.Add(terrian9.Positions[terrian9.Positions.Count - 1] + new Vector2(terrian9.Width + distance, 0));
                        }
                        else
                        {
                            terrian1.Positions.Add(new Vector2(0, height - terrian1.Height));
                        }
                    }
                    StateManager.Current.SetState<int>("LastTerrian", 1);
                    // StarDistance grows by the placed width plus the gap, so star spacing counts
                    // track laid ahead as well as distance scrolled.
                    StateManager.Current.SetState<float>("StarDistance", starDistance + terrian1.Width + distance);
                }
                else
                {
                // Next(8) gives 0 to 7: 1 or 2 append terrian3, 3 or 4 terrian1, 5 terrian4, 6
                // terrian5, 7 terrian6, and 0 falls to the default and appends terrian2.
                int r = random.Next(8);
                switch (r)
                {
                    case 1:
                    case 2:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian3.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, terrian3.Height - terrian1.Height));
                            }
                            else if (lastTerrian == 2)
                            {
                                // New X is the previous copy's X plus its width plus the gap; the
                                // Y term keeps bottom edges level, since new Y is previous Y minus
                                // (new height minus previous height). Example: previous at Y 300
                                // with height 180, new height 200, gives Y 280, both ending at
                                // 480.
                                terrian3.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, -(terrian3.Height - terrian2.Height)));
                            }
                            else if (lastTerrian == 3)
                            {
                                // Two copies of one type in a row are skipped; LastTerrian keeps
                                // its old value and the pass is spent.
                                continue;
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian3.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian3.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian3.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian3.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian3.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian3.Height - terrian6.Height)));
                            }
                            // LastTerrian names the type just placed, so the next pass knows which
                            // list's last entry to attach to.
                            StateManager.Current.SetState<int>("LastTerrian", 3);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian3.Width + distance);
                            break;
                        }

                    case 3:
                    case 4:
                        {
                            if (lastTerrian == 1)
                            {
                                continue;
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian1.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, -(terrian1.Height - terrian2.Height)));
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian1.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, terrian1.Height - terrian3.Height));
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian1.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian1.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian1.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian1.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian1.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian1.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 1);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian1.Width + distance);
                            break;
                        }

                    case 5:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian4.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian4.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian4.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, terrian4.Height - terrian2.Height));
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian4.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, -(terrian4.Height - terrian3.Height)));
                            }
                            else if (lastTerrian == 4)
                            {
                                continue;
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian4.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian4.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian4.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian4.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 4);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian4.Width + distance);
                            break;
                        }

                    case 6:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian5.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian5.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian5.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, -(terrian5.Height - terrian2.Height)));
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian5.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, -(terrian5.Height - terrian3.Height)));
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian5.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian5.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                continue;
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian5.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian5.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 5);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian5.Width + distance);
                            break;
                        }

                    case 7:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian6.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian6.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian6.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, -(terrian6.Height - terrian2.Height)));
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian6.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, -(terrian6.Height - terrian3.Height)));
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian6.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian6.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian6.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian6.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                continue;
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 6);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian6.Width + distance);
                            break;
                        }
                    // A draw of 0 lands here and appends terrian2.
                    default:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian2.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian2.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                continue;
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian2.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, -(terrian2.Height - terrian3.Height)));
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian2.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian2.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian2.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian2.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian2.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian2.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 2);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian2.Width + distance);
                            break;
                        }
                }
                }
            }
            // FirstTerrian stops Update from calling this again in the main phase.
            StateManager.Current.SetState<bool>("FirstTerrian", true);
        }

        /// <summary>
        /// Runs on main-phase frames except speed-up frames. It refills the chain when few pieces
        /// remain, puts lives, stars and obstacles into gaps or onto each new piece, then resolves
        /// the doodle's contact with ground, obstacles, lives and stars and decides on death.
        /// </summary>
        private void HandleObstruction()
        {
            float speed = StateManager.Current.GetState<Vector2>("Speed").X;
            float distance = 0;
            // Same gap formula as HandleTerrian, but the 1.1 factor applies above 540 instead of
            // 500.
            if (speed > 540)
            {
                distance = speed * Config.DOODLE_HALF_HANG_TIME * 0.001f * 1.1f;
            }
            else
            {
                distance = speed * Config.DOODLE_HALF_HANG_TIME * 0.001f * 1.2f;
            }
            Random random = RandomManager.Current;
            // Refill happens only when types 1 to 6 together hold three or fewer copies; then up
            // to four pieces are tried.
            if (terrian1.Positions.Count + terrian2.Positions.Count + terrian3.Positions.Count + terrian4.Positions.Count + terrian5.Positions.Count + terrian6.Positions.Count <= 3)
            {
            for (int i = 0; i < 4; i++)
            {
                float starDistance = StateManager.Current.GetState<float>("StarDistance");
                float lifeDistance = StateManager.Current.GetState<float>("LifeDistance");
                // This mapping differs from HandleTerrian: 1 or 2 give terrian3, 3 gives terrian1,
                // 5 terrian4, 4 or 6 terrian5, 7 terrian6, and 0 terrian2. Example: a draw of 4
                // appends terrian5 here but terrian1 there.
                int r = random.Next(8);
                lastTerrian = StateManager.Current.GetState<int>("LastTerrian");
                switch (r)
                {
                    case 1:
                    case 2:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian3.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian3.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian3.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, -(terrian3.Height - terrian2.Height)));
                            }
                            else if (lastTerrian == 3)
                            {
                                continue;
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian3.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian3.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian3.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian3.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian3.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian3.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 3);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian3.Width + distance);
                            // Both pickup odometers advance by the placed width plus the gap.
                            StateManager.Current.SetState<float>("LifeDistance", lifeDistance + terrian3.Width + distance);
                            break;
                        }

                    case 3:
                        {
                            if (lastTerrian == 1)
                            {
                                continue;
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian1.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, -(terrian1.Height - terrian2.Height)));
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian1.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, terrian1.Height - terrian3.Height));
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian1.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian1.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian1.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian1.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian1.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian1.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 1);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian1.Width + distance);
                            StateManager.Current.SetState<float>("LifeDistance", lifeDistance + terrian1.Width + distance);
                            break;
                        }

                    case 5:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian4.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian4.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian4.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, terrian4.Height - terrian2.Height));
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian4.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, -(terrian4.Height - terrian3.Height)));
                            }
                            else if (lastTerrian == 4)
                            {
                                continue;
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian4.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian4.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian4.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian4.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 4);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian4.Width + distance);
                            StateManager.Current.SetState<float>("LifeDistance", lifeDistance + terrian4.Width + distance);
                            break;
                        }

                    case 4:
                    case 6:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian5.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian5.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian5.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, -(terrian5.Height - terrian2.Height)));
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian5.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, -(terrian5.Height - terrian3.Height)));
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian5.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian5.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                continue;
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian5.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian5.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 5);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian5.Width + distance);
                            StateManager.Current.SetState<float>("LifeDistance", lifeDistance + terrian5.Width + distance);
                            break;
                        }

                    case 7:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian6.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian6.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                terrian6.Positions.Add(terrian2.Positions[terrian2.Positions.Count - 1] + new Vector2(terrian2.Width + distance, -(terrian6.Height - terrian2.Height)));
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian6.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, -(terrian6.Height - terrian3.Height)));
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian6.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian6.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian6.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian6.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                continue;
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 6);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian6.Width + distance);
                            StateManager.Current.SetState<float>("LifeDistance", lifeDistance + terrian6.Width + distance);
                            break;
                        }
                    default:
                        {
                            if (lastTerrian == 1)
                            {
                                terrian2.Positions.Add(terrian1.Positions[terrian1.Positions.Count - 1] + new Vector2(terrian1.Width + distance, -(terrian2.Height - terrian1.Height)));
                            }
                            else if (lastTerrian == 2)
                            {
                                continue;
                            }
                            else if (lastTerrian == 3)
                            {
                                terrian2.Positions.Add(terrian3.Positions[terrian3.Positions.Count - 1] + new Vector2(terrian3.Width + distance, -(terrian2.Height - terrian3.Height)));
                            }
                            else if (lastTerrian == 4)
                            {
                                terrian2.Positions.Add(terrian4.Positions[terrian4.Positions.Count - 1] + new Vector2(terrian4.Width + distance, -(terrian2.Height - terrian4.Height)));
                            }
                            else if (lastTerrian == 5)
                            {
                                terrian2.Positions.Add(terrian5.Positions[terrian5.Positions.Count - 1] + new Vector2(terrian5.Width + distance, -(terrian2.Height - terrian5.Height)));
                            }
                            else if (lastTerrian == 6)
                            {
                                terrian2.Positions.Add(terrian6.Positions[terrian6.Positions.Count - 1] + new Vector2(terrian6.Width + distance, -(terrian2.Height - terrian6.Height)));
                            }
                            StateManager.Current.SetState<int>("LastTerrian", 2);
                            StateManager.Current.SetState<float>("StarDistance", starDistance + terrian2.Width + distance);
                            StateManager.Current.SetState<float>("LifeDistance", lifeDistance + terrian2.Width + distance);
                            break;
                        }
                }
                // Pickup spacing uses the config values while the score is below 1500, then 11000
                // for lives and 8000 for stars.
                float lifeStandard = 0;
                float starStandard = 0;
                if ((int)(StateManager.Current.GetState<float>("Journey") / 10) < 1500)
                {
                    lifeStandard = Config.DISTANCE_PER_LIFE;
                    starStandard = Config.DISTANCE_PER_STAR;
                }
                else
                {
                    lifeStandard = 11000;
                    starStandard = 8000;
                }
                // A life is due: its odometer resets, and a due star odometer resets as well, so
                // the star check below cannot fire for the same gap.
                if (StateManager.Current.GetState<float>("LifeDistance") >= lifeStandard)
                {
                    StateManager.Current.SetState<float>("LifeDistance", 0);
                    //只有当Star距离超过标准时，该距离重置为0
                    if (StateManager.Current.GetState<float>("StarDistance") >= starStandard)
                        StateManager.Current.SetState<float>("StarDistance", 0);
                    int life = StateManager.Current.GetState<int>("Lifes");
                    // Lives are placed only while the player holds 10 or fewer.
                    if (life <= 10)
                    {
                        // Centred in the gap after the last piece: X is piece X plus width plus
                        // (gap minus life width) halved. Example: piece at 1000, width 300, gap
                        // 240 and life width 40 give 1400. The bottom sits at 290 for types 1 and
                        // 3, 263 for 2 and 4, and 277 for 5 and 6.
                        int thisTerrian = StateManager.Current.GetState<int>("LastTerrian");
                        switch (thisTerrian)
                        {
                            case 1:
                                lifes.Positions.Add(new Vector2(terrian1.Positions[terrian1.Positions.Count - 1].X + terrian1.Width + (distance - lifes.Width) / 2f, 290 - lifes.Height));
                                break;
                            case 2:
                                lifes.Positions.Add(new Vector2(terrian2.Positions[terrian2.Positions.Count - 1].X + terrian2.Width + (distance - lifes.Width) / 2f, 263 - lifes.Height));
                                break;
                            case 3:
                                lifes.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X + terrian3.Width + (distance - lifes.Width) / 2f, 290 - lifes.Height));
                                break;
                            case 4:
                                lifes.Positions.Add(new Vector2(terrian4.Positions[terrian4.Positions.Count - 1].X + terrian4.Width + (distance - lifes.Width) / 2f, 263 - lifes.Height));
                                break;
                            case 5:
                                lifes.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X + terrian5.Width + (distance - lifes.Width) / 2f, 277 - lifes.Height));
                                break;
                            case 6:
                                lifes.Positions.Add(new Vector2(terrian6.Positions[terrian6.Positions.Count - 1].X + terrian6.Width + (distance - lifes.Width) / 2f, 277 - lifes.Height));
                                break;
                        }
                    }
                }
                // Stars use the same centring in the gap and the same per-type bottom lines as
                // lives.
                if (StateManager.Current.GetState<float>("StarDistance") >= starStandard)
                {
                    StateManager.Current.SetState<float>("StarDistance", 0);
                    int thisTerrian = StateManager.Current.GetState<int>("LastTerrian");

                    switch (thisTerrian)
                    {
                        case 1:
                            star.Positions.Add(new Vector2(terrian1.Positions[terrian1.Positions.Count - 1].X + terrian1.Width +
                            (distance - star.Width) / 2f, 290 - star.Height));
                            break;
                        case 2:
                            star.Positions.Add(new Vector2(terrian2.Positions[terrian2.Positions.Count - 1].X + terrian2.Width +
                            (distance - star.Width) / 2f, 263 - star.Height));
                            break;
                        case 3:
                            star.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X + terrian3.Width +
                            (distance - star.Width) / 2f, 290 - star.Height));
                            break;
                        case 4:
                            star.Positions.Add(new Vector2(terrian4.Positions[terrian4.Positions.Count - 1].X + terrian4.Width +
                            (distance - star.Width) / 2f, 263 - star.Height));
                            break;
                        case 5:
                            star.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X + terrian5.Width +
                            (distance - star.Width) / 2f, 277 - star.Height));
                            break;
                        case 6:
                            star.Positions.Add(new Vector2(terrian6.Positions[terrian6.Positions.Count - 1].X + terrian6.Width +
                            (distance - star.Width) / 2f, 277 - star.Height));
                            break;
                    }

                }
                // Obstacles go on the piece just appended, chosen by its type; types 2 and 6 get
                // none.
                if (lastTerrian == 1)
                {
                    if (terrian1.Positions.Count > 0)
                    {
                        // The nested draw favours small values, and when the inner draw is 0
                        // Random.Next(0) returns 0, a multiple of 3 that places nothing. Otherwise
                        // one obstacle is centred on the piece and set 31 pixels down into its top
                        // edge.
                        int h = random.Next(random.Next(1000));
                        if (h % 3 != 0)
                        {
                            HandObsType(false).Positions.Add(new Vector2(terrian1.Positions[terrian1.Positions.Count - 1].X, height - terrian1.Height - obstructions.Height + 31)
                            + new Vector2((terrian1.Width - obstructions.Width) / 2, 0));
                        }
                    }
                }
                else if (lastTerrian == 4)
                {
                    if (terrian4.Positions.Count > 0)
                    {
                        // Same rule on terrian4, with the obstacle set 24 pixels into the surface.
                        int h = random.Next(random.Next(1000));
                        if (h % 3 != 0)
                        {
                            HandObsType(false).Positions.Add(new Vector2(terrian4.Positions[terrian4.Positions.Count - 1].X, height - terrian4.Height - obstructions.Height + 24)
                            + new Vector2((terrian4.Width - obstructions.Width) / 2, 0));
                        }
                    }
                }
                else if (lastTerrian == 3)
                {
                    if (terrian3.Positions.Count != 0)
                    {
                        // Combination progress is kept in StateManager so it survives across calls
                        // and restores.
                        int superObsPart = StateManager.Current.GetState<int>("SuperObstructionPart");
                        int index = StateManager.Current.GetState<int>("SuperObstructionIndex");
                        float superObsDistance = StateManager.Current.GetState<float>("SuperObstructionDistance");
                        // Stays at zero unless a new combination is chosen in this call; every
                        // part's offset is added to it.
                        Vector2 superObsTerrianPosition = new Vector2();
                        float journey = StateManager.Current.GetState<float>("Journey");
                        // Combinations start only past NONE_SUPER_OBSTRUCTION_DISTANCE of Journey
                        // and after more than DISTANCE_PER_SUPER_OBSTRUCTION since the previous
                        // one; otherwise the ordinary patterns below apply.
                        if (journey > Config.NONE_SUPER_OBSTRUCTION_DISTANCE && superObsDistance > Config.DISTANCE_PER_SUPER_OBSTRUCTION)
                        {
                            if (index == -1)
                            {
                                // SUPER_OBSTRUCTION_COMBINATION holds three entries per row; a
                                // random row is chosen and the newest terrian3 copy becomes the
                                // anchor.
                                index = random.Next(Config.SUPER_OBSTRUCTION_COMBINATION.Length / 3);
                                superObsTerrianPosition = terrian3.Positions[terrian3.Positions.Count - 1];

                            }
                            for (int j = 0; j < 3; j++)
                            {
                                // Each part reads entry index times 3 plus part: 0 places nothing
                                // and 1 places an obstacle at that part's slot. Example: a row of
                                // 1, 0, 1 gives obstacles in the first and third slots.
                                int superObsType = Config.SUPER_OBSTRUCTION_COMBINATION[index * 3 + superObsPart];
                                switch (superObsType)
                                {
                                    case 0:
                                        break;
                                    case 1:
                                        switch (superObsPart)
                                        {
                                            case 0:
                                                {
                                                    // Part 0 sits (W minus two obstacle widths minus the
                                                    // obstructions2 width) sixths from the anchor, 22
                                                    // pixels into the surface. Example: W 400 and
                                                    // 50-pixel sprites give about 41.
                                                    HandObsType(false).Positions.Add(superObsTerrianPosition
                                                    + new Vector2((terrian3.Width - 2 * obstructions.Width - obstructions2.Width) / 6, -obstructions.Height + 22));
                                                    break;
                                                }
                                            case 1:
                                                {
                                                    // Part 1 sits one obstacle width plus three sixths
                                                    // of (W minus three widths): with W 400 and width 50
                                                    // that is 50 + 125 = 175.
                                                    HandObsType(false).Positions.Add(superObsTerrianPosition
                                                    + new Vector2(obstructions.Width + (terrian3.Width - 3 * obstructions.Width) * 3 / 6, -obstructions.Height + 20));
                                                    break;
                                                }
                                            case 2:
                                                {
                                                    // Part 2 sits two widths plus five sixths of the
                                                    // same free width: with the same numbers about 100 +
                                                    // 208 = 308.
                                                    HandObsType(false).Positions.Add(superObsTerrianPosition
                                                    + new Vector2(obstructions.Width * 2 + (terrian3.Width - 3 * obstructions.Width) * 5 / 6, -obstructions.Height + 17));
                                                    break;
                                                }
                                        }
                                        break;
                                }
                                // Each pass advances the part, empty entries included, so one call
                                // walks the three slots of the row.
                                superObsPart++;

                                // After the third part the combination is finished: part, index
                                // and spacing reset, so the next one waits for the distance again.
                                if (superObsPart == 3)
                                {
                                    superObsPart = 0;
                                    index = -1;
                                    superObsDistance = 0;
                                }
                                StateManager.Current.SetState<int>("SuperObstructionPart", superObsPart);
                                StateManager.Current.SetState<int>("SuperObstructionIndex", index);
                                StateManager.Current.SetState<float>("SuperObstructionDistance", superObsDistance);
                            }
                        }
                        else
                        {
                            // r4 % 3 == 0 places one obstacle at 1/4 of the free width (r4 % 4 ==
                            // 3), 3/4 (r4 % 4 == 1) or the middle; any other value places a pair.
                            int r4 = random.Next(random.Next(1000));
                            if (r4 % 3 == 0)
                            {
                                Obstruction obs = HandObsType(true);
                                if (r4 % 4 == 3)
                                {
                                    obs.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs.Height + 22)
                                    + new Vector2((terrian3.Width - obs.Width) / 4, 0));
                                }
                                else if (r4 % 4 == 1)
                                {
                                    obs.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs.Height + 22)
                                    + new Vector2((terrian3.Width - obs.Width) * 3 / 4, 0));
                                }
                                else
                                {
                                    obs.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs.Height + 22)
                                    + new Vector2((terrian3.Width - obs.Width) / 2, 0));
                                }
                            }
                            else
                            {
                                // A pair splits the free width W minus both widths. Example with
                                // r4 % 4 == 0, W 400 and 50-pixel obstacles: free 300, the first
                                // at 75 and the second at 50 + 225 = 275. Both calls can return
                                // the same set, giving two positions in one list.
                                Obstruction obs1 = HandObsType(true);
                                Obstruction obs2 = HandObsType(true);
                                if (r4 % 4 == 0)
                                {
                                    obs1.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs1.Height + 21)
                                    + new Vector2((terrian3.Width - obs1.Width - obs2.Width) / 4, 0));
                                    obs2.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs2.Height + 20)
                                    + new Vector2(obs1.Width + (terrian3.Width - obs1.Width - obs2.Width) * 3 / 4, 0));
                                }
                                else if (r4 % 4 == 2)
                                {
                                    obs1.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs1.Height + 21)
                                    + new Vector2((terrian3.Width - obs1.Width - obs2.Width) / 3, 0));
                                    obs2.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs2.Height + 20)
                                    + new Vector2(obs1.Width + (terrian3.Width - obs1.Width - obs2.Width) * 2 / 3, 0));
                                }
                                else if (r4 % 4 == 1)
                                {
                                    obs1.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs1.Height + 21)
                                    + new Vector2((terrian3.Width - obs1.Width - obs2.Width) / 2, 0));
                                    obs2.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs2.Height + 20)
                                    + new Vector2(obs1.Width + (terrian3.Width - obs1.Width - obs2.Width) * 3 / 4, 0));
                                }
                                else
                                {
                                    obs1.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs1.Height + 21)
                                    + new Vector2((terrian3.Width - obs1.Width - obs2.Width) / 4, 0));
                                    obs2.Positions.Add(new Vector2(terrian3.Positions[terrian3.Positions.Count - 1].X, height - terrian3.Height - obs2.Height + 20)
                                    + new Vector2(obs1.Width + (terrian3.Width - obs1.Width - obs2.Width) / 2, 0));
                                }
                            }
                        }
                    }
                }
                else if (lastTerrian == 5)
                {
                    if (terrian5.Positions.Count != 0)
                    {
                        // Below a score of 1500, t % 3 of 0 places nothing, 1 places one obstacle
                        // and 2 a pair from the pool without obstructions2; from 1500 on, 0 and 1
                        // both place one, so every terrian5 copy gets obstacles.
                        int t = random.Next(random.Next(1000));
                        if ((int)(StateManager.Current.GetState<float>("Journey") / 10) < 1500)
                        {
                            if (t % 3 != 0)
                            {
                                if (t % 3 == 1)
                                {
                                    Obstruction obs = HandObsType(true);
                                    // A single obstacle goes at 1/4 of the free width for t % 4 of
                                    // 1 or 3, at 3/4 for 2 and in the middle for 0.
                                    if (t % 4 == 3 || t % 4 == 1)
                                    {
                                        obs.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs.Height + 28)
                                        + new Vector2((terrian5.Width - obs.Width) / 4, 0));
                                    }
                                    else if (t % 4 == 2)
                                    {
                                        obs.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs.Height + 28)
                                        + new Vector2((terrian5.Width - obs.Width) * 3 / 4, 0));
                                    }
                                    else
                                    {
                                        obs.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs.Height + 28)
                                        + new Vector2((terrian5.Width - obs.Width) / 2, 0));
                                    }
                                }
                                else if (t % 3 == 2)
                                {
                                    Obstruction obs1 = HandObsType(false);
                                    Obstruction obs2 = HandObsType(false);
                                    obs1.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs1.Height + 22)
                                       + new Vector2((terrian5.Width - obs1.Width - obs2.Width) / 3, 0));
                                    obs2.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs2.Height + 22)
                                       + new Vector2(obs1.Width + (terrian5.Width - obs1.Width - obs2.Width) * 2 / 3, 0));
                                }
                            }
                        }
                        else
                        {
                            if (t % 3 == 1 || t % 3 == 0)
                            {
                                Obstruction obs = HandObsType(true);
                                if (t % 4 == 3 || t % 4 == 1)
                                {
                                    obs.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs.Height + 28)
                                    + new Vector2((terrian5.Width - obs.Width) / 4, 0));
                                }
                                else if (t % 4 == 2)
                                {
                                    obs.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs.Height + 28)
                                    + new Vector2((terrian5.Width - obs.Width) * 3 / 4, 0));
                                }
                                else
                                {
                                    obs.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs.Height + 28)
                                    + new Vector2((terrian5.Width - obs.Width) / 2, 0));
                                }
                            }
                            else
                            {
                                Obstruction obs1 = HandObsType(false);
                                Obstruction obs2 = HandObsType(false);
                                obs1.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs1.Height + 22)
                                    + new Vector2((terrian5.Width - obs1.Width - obs2.Width) / 4, 0));
                                obs2.Positions.Add(new Vector2(terrian5.Positions[terrian5.Positions.Count - 1].X, height - terrian5.Height - obs2.Height + 20)
                                    + new Vector2(obs1.Width + (terrian5.Width - obs1.Width - obs2.Width) * 3 / 4, 0));
                            }
                        }
                    }
                }
            }
            }
            // The first terrain set touched, in order 1 to 6 then 8 and 9, sets the ground height
            // and name, re-enables jumping and clears JumpIng; unless DeayOfJump is set the doodle
            // is snapped onto the contact point, 45 or 50 pixels above it depending on type.
            if (doodle.DetectCollision(terrian1, out collisionPositions))
            {
                //添加对doodle的阻挡，以及记录其所在terrian的高度
                StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian1.Height);
                StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian1");
                StateManager.Current.SetState<bool>("NowTerrian", true);
                StateManager.Current.SetState<bool>("ObsTerrian", true);
                StateManager.Current.SetState<bool>("JumpIng", false);
                if (!StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    doodle.Position = new Vector2(Config.DOODLE_X, collisionPositions[0].Y - 45);
                }
                // Obstacle contact is checked on generated ground and in the air; contact with
                // terrian8 or terrian9 skips that check.
                ObsDetectCollision();
            }
            else if (doodle.DetectCollision(terrian2, out collisionPositions))
            {
                StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian2.Height);
                StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian2");
                StateManager.Current.SetState<bool>("NowTerrian", true);
                StateManager.Current.SetState<bool>("ObsTerrian", true);
                StateManager.Current.SetState<bool>("JumpIng", false);
                if (!StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    doodle.Position = new Vector2(Config.DOODLE_X, collisionPositions[0].Y - 45);
                }
                ObsDetectCollision();
            }
            else if (doodle.DetectCollision(terrian3, out collisionPositions))
            {
                StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian3.Height);
                StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian3");
                StateManager.Current.SetState<bool>("NowTerrian", true);
                StateManager.Current.SetState<bool>("ObsTerrian", true);
                StateManager.Current.SetState<bool>("JumpIng", false);
                if (!StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    doodle.Position = new Vector2(Config.DOODLE_X, collisionPositions[0].Y - 50);
                }
                ObsDetectCollision();
            }
            else if (doodle.DetectCollision(terrian4, out collisionPositions))
            {
                StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian4.Height);
                StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian4");
                StateManager.Current.SetState<bool>("NowTerrian", true);
                StateManager.Current.SetState<bool>("ObsTerrian", true);
                StateManager.Current.SetState<bool>("JumpIng", false);
                if (!StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    doodle.Position = new Vector2(Config.DOODLE_X, collisionPositions[0].Y - 50);
                }
                ObsDetectCollision();
            }
            else if (doodle.DetectCollision(terrian5, out collisionPositions))
            {
                StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian5.Height);
                StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian5");
                StateManager.Current.SetState<bool>("NowTerrian", true);
                StateManager.Current.SetState<bool>("ObsTerrian", true);
                StateManager.Current.SetState<bool>("JumpIng", false);
                if (!StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    doodle.Position = new Vector2(Config.DOODLE_X, collisionPositions[0].Y - 50);
                }
                ObsDetectCollision();
            }
            else if (doodle.DetectCollision(terrian6, out collisionPositions))
            {
               StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian6.Height);
               StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian6");
               StateManager.Current.SetState<bool>("NowTerrian", true);
               StateManager.Current.SetState<bool>("ObsTerrian", true);
               StateManager.Current.SetState<bool>("JumpIng", false);
               if (!StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    doodle.Position = new Vector2(Config.DOODLE_X, collisionPositions[0].Y - 45);
                }
               ObsDetectCollision();
            }
            else if (doodle.DetectCollision(terrian8, out collisionPositions))
            {
                StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian8.Height);
                StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian8");
                StateManager.Current.SetState<bool>("NowTerrian", true);
                StateManager.Current.SetState<bool>("ObsTerrian", true);
                StateManager.Current.SetState<bool>("JumpIng", false);
                if (!StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    doodle.Position = new Vector2(Config.DOODLE_X, collisionPositions[0].Y - 50);
                }
            }
            else if (doodle.DetectCollision(terrian9, out collisionPositions))
            {
                StateManager.Current.SetState<int>("DoodleTerrianHigh", terrian9.Height);
                StateManager.Current.SetState<string>("WillLeaveTerrianName", "terrian9");
                StateManager.Current.SetState<bool>("NowTerrian", true);
                StateManager.Current.SetState<bool>("ObsTerrian", true);
                StateManager.Current.SetState<bool>("JumpIng", false);
                if (!StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    doodle.Position = new Vector2(Config.DOODLE_X, collisionPositions[0].Y - 50);
                }
            }
            else if (StateManager.Current.GetState<DoodleState>("DoodleState") != DoodleState.Running)
            {
                // Airborne: jumping is blocked. NowTerrian clears once the doodle's X passes the
                // right end of the first copy of the last-touched type, which lets
                // WillLeaveTerrian fire on the next Update; terrian8 is not in this list.
                StateManager.Current.SetState<bool>("ObsTerrian", false);
                switch (StateManager.Current.GetState<string>("WillLeaveTerrianName"))
                {
                    case "terrian1":
                        {
                            if (terrian1.Positions.Count > 0 && doodle.Position.X >= terrian1.Positions[0].X + terrian1.Width)
                            {
                                StateManager.Current.SetState<bool>("NowTerrian", false);
                            }
                            break;
                        }
                    case "terrian2":
                        {
                            if (terrian2.Positions.Count > 0 && doodle.Position.X >= terrian2.Positions[0].X + terrian2.Width)
                            {
                                StateManager.Current.SetState<bool>("NowTerrian", false);
                            }
                            break;
                        }
                    case "terrian3":
                        {
                            if (terrian3.Positions.Count > 0 && doodle.Position.X >= terrian3.Positions[0].X + terrian3.Width)
                            {
                                StateManager.Current.SetState<bool>("NowTerrian", false);
                            }
                            break;
                        }
                    case "terrian4":
                        {
                            if (terrian4.Positions.Count > 0 && doodle.Position.X >= terrian4.Positions[0].X + terrian4.Width)
                            {
                                StateManager.Current.SetState<bool>("NowTerrian", false);
                            }
                            break;
                        }
                    case "terrian5":
                        {
                            if (terrian5.Positions.Count > 0 && doodle.Position.X >= terrian5.Positions[0].X + terrian5.Width)
                            {
                                StateManager.Current.SetState<bool>("NowTerrian", false);
                            }
                            break;
                        }
                    case "terrian6":
                        {
                            if (terrian6.Positions.Count > 0 && doodle.Position.X >= terrian6.Positions[0].X + terrian6.Width)
                            {
                                StateManager.Current.SetState<bool>("NowTerrian", false);
                            }
                            break;
                        }
                    case "terrian9":
                        {
                            if (terrian9.Positions.Count > 0 && doodle.Position.X >= terrian9.Positions[0].X + terrian9.Width)
                            {
                                StateManager.Current.SetState<bool>("NowTerrian", false);
                            }
                            break;
                        }
                }

                // Obstacles are checked before pickups, so a fatal hit and a pickup can happen on
                // the same frame.
                ObsDetectCollision();
                int life = StateManager.Current.GetState<int>("Lifes");

                // Contact removes the touched positions and sets hasGetLife; the count rises on
                // the first frame after contact ends. Example: with 3 lives icon 3 turns on and
                // Lifes becomes 4; from 9 lives up the icon is left to Update's loop.
                if (doodle.DetectCollision(lifes, out collisionPositions, true))
                {
                    AudioManager.Current.PlaySoundEffect("GetLife", false);
                    hasGetLife = true;
                    lifes.Positions.RemoveMultiplePosition(collisionPositions);
                }
                else
                {
                    if (hasGetLife)
                    {
                        hasGetLife = false;
                        if (life <= 8)
                        {
                            icon_label[life].Visible = true;
                        }
                        StateManager.Current.SetState<int>("Lifes", ++life);
                    }
                }

                int getStarNum= StateManager.Current.GetState<int>("GetStarNum");

                if (doodle.DetectCollision(star, out collisionPositions, true))
                {
                    AudioManager.Current.PlaySoundEffect("GetStar", false);
                    hasGetStar = true;
                    // The flight target uses the count before this star: 0 flies to 752 (slot 2)
                    // and 1 to 752 minus a width (slot 1), matching the order in which Update
                    // fills the slots.
                    getStar.endPosition = new Vector2(752 - getStarNum * starLabel[0].Width, 100);
                    getStar.Play(collisionPositions);
                    star.Positions.RemoveMultiplePosition(collisionPositions);
                }
                else
                {
                    if (hasGetStar)
                    {
                        hasGetStar = false;
                        StateManager.Current.SetState<int>("GetStarNum", ++getStarNum);
                    }

                }
                // Death during a jump with DeayOfJump set: at Y 460 or lower the doodle is pinned
                // at 500 and the round ends, which lets the Gameover case leave at once.
                if (StateManager.Current.GetState<DoodleState>("DoodleState") == DoodleState.Jumping && StateManager.Current.GetState<bool>("DeayOfJump"))
                {
                    if (doodle.Position.Y >= 460)
                    {
                        AudioManager.Current.PlaySoundEffect("DeaOfRunning", false);
                        doodle.Position = new Vector2(doodle.Position.X, 500);
                        StateManager.Current.SetState<GameState>("GameState", GameState.Gameover);
                    }
                    else if ((FindNextTerrain()[1]) - doodle.Position.X < 50)
                    {
                        AudioManager.Current.PlaySoundEffect("DeaOfJump", false);
                        // If the next piece's left edge is less than 50 pixels ahead, the doodle
                        // is moved to 30 pixels before that edge and 40 down, falls and the round
                        // ends.
                        doodle.Position += new Vector2(FindNextTerrain()[1] - doodle.Position.X - 30, 40);
                        StateManager.Current.SetState<bool>("DeayOfFall", true);
                        doodle.GameoverAnimation(DoodleState.Falling);
                        StateManager.Current.SetState<GameState>("GameState", GameState.Gameover);
                    }
                }
            }
            else
            {
                // Running with no ground contact: the falling death animation plays.
                AudioManager.Current.PlaySoundEffect("DeaOfRunning", false);
                doodle.GameoverAnimation(DoodleState.Falling);
            }
        }

        /// <summary>
        /// Returns height, left X and type number (1 to 6) of the nearest piece ahead. Per type the
        /// candidate is the first copy unless it has fully passed the doodle, then the second copy,
        /// else 0 for none. Example: a first terrian3 copy at -300 with width 200 and DOODLE_X 100
        /// is passed, so its second copy's X is used.
        /// </summary>
        public int[] FindNextTerrain()
        {
            int[] nextLandTerrianandLocation = new int[3];
            // Slot index is type minus one; terrian5 and terrian4 are filled out of order but
            // still land in slots 4 and 3.
            float[] temp = new float[6];
            if (terrian1.Positions.Count > 0)
            {
                if (terrian1.Positions[0].X > 0 || terrian1.Positions[0].X + terrian1.Width > Config.DOODLE_X)
                {
                    temp[0] = terrian1.Positions[0].X;
                }
                else if (terrian1.Positions.Count >= 2)
                {
                    temp[0] = terrian1.Positions[1].X;
                }
                else
                {
                    temp[0] = 0;
                }
            }
            if (terrian2.Positions.Count > 0)
            {
                if (terrian2.Positions[0].X > 0 || terrian2.Positions[0].X + terrian2.Width > Config.DOODLE_X)
                {
                    temp[1] = terrian2.Positions[0].X;
                }
                else if (terrian2.Positions.Count >= 2)
                {
                    temp[1] = terrian2.Positions[1].X;
                }
                else
                {
                    temp[1] = 0;
                }
            }
            if (terrian3.Positions.Count > 0)
            {
                if (terrian3.Positions[0].X > 0 || terrian3.Positions[0].X + terrian3.Width > Config.DOODLE_X)
                {
                    temp[2] = terrian3.Positions[0].X;
                }
                else if (terrian3.Positions.Count >= 2)
                {
                    temp[2] = terrian3.Positions[1].X;
                }
                else
                {
                    temp[2] = 0;
                }
            }
            if (terrian5.Positions.Count > 0)
            {
                if (terrian5.Positions[0].X > 0 || terrian5.Positions[0].X + terrian5.Width > Config.DOODLE_X)
                {
                    temp[4] = terrian5.Positions[0].X;
                }
                else if (terrian5.Positions.Count >= 2)
                {
                    temp[4] = terrian5.Positions[1].X;
                }
                else
                {
                    temp[4] = 0;
                }
            }
            if (terrian4.Positions.Count > 0)
            {
                if (terrian4.Positions[0].X > 0 || terrian4.Positions[0].X + terrian4.Width > Config.DOODLE_X)
                {
                    temp[3] = terrian4.Positions[0].X;
                }
                else if (terrian4.Positions.Count >= 2)
                {
                    temp[3] = terrian4.Positions[1].X;
                }
                else
                {
                    temp[3] = 0;
                }
            }
            if (terrian6.Positions.Count > 0)
            {
                if (terrian6.Positions[0].X > 0 || terrian6.Positions[0].X + terrian6.Width > Config.DOODLE_X)
                {
                    temp[5] = terrian6.Positions[0].X;
                }
                else if (terrian6.Positions.Count >= 2)
                {
                    temp[5] = terrian6.Positions[1].X;
                }
                else
                {
                    temp[5] = 0;
                }
            }
            // The first slot equal to the smallest non-zero value wins, so ties return the lower
            // type number. If every slot is 0 the minimum is 0 and slot 0 matches, giving
            // terrian1's height, X 0 and type 1.
            for (int i = 0; i < temp.Length; i++)
            {
                if (temp[i] == FindMinNum(temp))
                {
                    nextLandTerrianandLocation[1] = (int)FindMinNum(temp);
                    switch (i)
                    {
                        case 0:
                            nextLandTerrianandLocation[0] = terrian1.Height;
                            nextLandTerrianandLocation[2] = 1;
                            break;
                        case 1:
                            nextLandTerrianandLocation[0] = terrian2.Height;
                            nextLandTerrianandLocation[2] = 2;

                            break;
                        case 2:
                            nextLandTerrianandLocation[0] = terrian3.Height;
                            nextLandTerrianandLocation[2] = 3;
                            break;
                        case 3:
                            nextLandTerrianandLocation[0] = terrian4.Height;
                            nextLandTerrianandLocation[2] = 4;
                            break;
                        case 4:
                            nextLandTerrianandLocation[0] = terrian5.Height;
                            nextLandTerrianandLocation[2] = 5;
                            break;
                        case 5:
                            nextLandTerrianandLocation[0] = terrian6.Height;
                            nextLandTerrianandLocation[2] = 6;
                            break;
                    }
                    break;
                }
            }
            return nextLandTerrianandLocation;
        }

        /// <summary>
        /// Smallest non-zero entry, or 0 when every entry is 0. Example: 0, 350, 120, 0, 600, 0
        /// gives 120.
        /// </summary>
        private float FindMinNum(float[] TerrianPos)
        {
            float min = 0;
            for (int i = 0; i < TerrianPos.Length; i++)
            {
                if (TerrianPos[i] != 0)
                {
                    if (min == 0)
                    {
                        min = TerrianPos[i];
                    }
                    else
                    {
                        if (TerrianPos[i] < min)
                        {
                            min = TerrianPos[i];
                        }
                    }
                }
            }
            return min;
        }

        /// <summary>
        /// One-shot trigger for leaving the ground: when NowTerrian is false and no jump is
        /// flagged, both flags are set and true is returned; later calls return false until a
        /// landing clears JumpIng and the doodle again passes the end of a piece.
        /// </summary>
        private bool WillLeaveTerrian()
        {
            if (!StateManager.Current.GetState<bool>("NowTerrian") && !StateManager.Current.GetState<bool>("JumpIng"))
            {
                StateManager.Current.SetState<bool>("JumpIng", true);
                StateManager.Current.SetState<bool>("NowTerrian", true);
                return true;
            }
            return false;
        }

        public void Pause(bool state)
        {
            // Called with true to freeze and false to resume. Enabled is switched for the doodle,
            // every obstruction and terrain set, lives, stars and backgrounds; the star flight
            // effect, star labels and pause button keep their Enabled value.
            isPuaseScreenShown = state;
            if (state == true)
                StateManager.Current.SetState<GameState>("GameState", GameState.Pause);
            else
            {
                // Resuming restores the banner rectangle, as Initialize does.
                if ((this.Context as DoodleDashGame).BannerAd != null)
                {
                    (this.Context as DoodleDashGame).BannerAd.DisplayRectangle = new Rectangle(0, 0, Config.AD_WIDTH, Config.AD_HEIGHT);
                }
                StateManager.Current.SetState<GameState>("GameState", GameState.Playing);
            }
            // The Pause key mirrors the argument, so it can be restored along with the other keys.
            StateManager.Current.SetState<bool>("Pause", state);
            doodle.Enabled = !state;
            obstructions.Enabled = !state;
            obstructions1.Enabled = !state;
            obstructions2.Enabled = !state;
            terrian1.Enabled = !state;
            terrian2.Enabled = !state;
            terrian3.Enabled = !state;
            terrian4.Enabled = !state;
            terrian5.Enabled = !state;
            terrian6.Enabled = !state;
            terrian8.Enabled = !state;
            terrian9.Enabled = !state;
            lifes.Enabled = !state;
            star.Enabled = !state;
            background1.Enabled = !state;
            background2.Enabled = !state;
            background3.Enabled = !state;
        }

        private void RemoveObstructions()
        {
            for (int i = terrian1.Positions.Count - 1; i >= 0; i--)
            {
                if (terrian1.Positions[i].X < width)
                    break;
                terrian1.Positions.RemoveAt(i);
            }
            for (int i = terrian2.Positions.Count - 1; i >= 0; i--)
            {
                if (terrian2.Positions[i].X < width)
                    break;
                terrian2.Positions.RemoveAt(i);
            }
            for (int i = terrian3.Positions.Count - 1; i >= 0; i--)
            {
                if (terrian3.Positions[i].X < width)
                    break;
                terrian3.Positions.RemoveAt(i);
            }
            for (int i = terrian4.Positions.Count - 1; i >= 0; i--)
            {
                if (terrian4.Positions[i].X < width)
                    break;
                terrian4.Positions.RemoveAt(i);
            }
            for (int i = terrian5.Positions.Count - 1; i >= 0; i--)
            {
                if (terrian5.Positions[i].X < width)
                    break;
                terrian5.Positions.RemoveAt(i);
            }
            for (int i = terrian6.Positions.Count - 1; i >= 0; i--)
            {
                if (terrian6.Positions[i].X < width)
                    break;
                terrian6.Positions.RemoveAt(i);
            }
        }
        /// <summary>
        /// Checks the three obstruction sets in turn. Contact during invincibility returns at once,
        /// skipping the remaining sets. Otherwise a life is lost and its icon hidden; at zero lives
        /// the sitting game-over animation runs, else the first contact frame grants hit
        /// invincibility through HasHandObs and DoodleWudi.
        /// </summary>
        private void ObsDetectCollision()
        {
            if (doodle.DetectCollision(obstructions, out collisionPositions, true))
            {
                if (StateManager.Current.GetState<bool>("DoodleWudi"))
                {
                    return;
                }
                int a = StateManager.Current.GetState<int>("Lifes");
                // The icon guard keeps counts above ten from indexing past the array. Example:
                // with 3 lives icon 2 hides and Lifes becomes 2.
                if (a <= icon_label.Length)
                    icon_label[a - 1].Visible = false;
                StateManager.Current.SetState<int>("Lifes", --a);
                if (a <= 0)
                {
                    for (int i = obstructions.Positions.Count - 1; i >= 0; i--)
                    {
                        if (obstructions.Positions[i].X < width)
                            break;
                        obstructions.Positions.RemoveAt(i);
                    }
                    AudioManager.Current.PlaySoundEffect("DeaOfJump", false);
                    doodle.GameoverAnimation(DoodleState.Sitting);
                }
                else
                {
                    if (!hasObstruct)
                    {
                        hasObstruct = true;
                        if (StateManager.Current.GetState<DoodleState>("DoodleState") != DoodleState.Jumping || StateManager.Current.GetState<DoodleState>("DoodleState") != DoodleState.Rolling)
                        {
                            StateManager.Current.SetState<bool>("HasHandObs", true);
                            StateManager.Current.SetState<bool>("DoodleWudi", true);
                        }
                    }
                }
            }
            else
            {
                // When this set reports no contact and a hit was flagged, the GetObs sound plays
                // and the flag clears.
                if (hasObstruct)
                {
                    AudioManager.Current.PlaySoundEffect("GetObs", false);
                    hasObstruct = false;
                }
            }
            // Same handling for obstructions2, checked second.
            if (doodle.DetectCollision(obstructions2, out collisionPositions, true))
            {
                if (StateManager.Current.GetState<bool>("DoodleWudi"))
                {
                    return;
                }
                int a = StateManager.Current.GetState<int>("Lifes");
                if (a <= icon_label.Length)
                    icon_label[a - 1].Visible = false;
                StateManager.Current.SetState<int>("Lifes", --a);
                if (a <= 0)
                {
                    for (int i = obstructions.Positions.Count - 1; i >= 0; i--)
                    {
                        if (obstructions.Positions[i].X < width)
                            break;
                        obstructions.Positions.RemoveAt(i);
                    }
                    AudioManager.Current.PlaySoundEffect("DeaOfJump", false);
                    doodle.GameoverAnimation(DoodleState.Sitting);
                }
                else
                {
                    if (!hasObstruct)
                    {
                        hasObstruct = true;
                        if (StateManager.Current.GetState<DoodleState>("DoodleState") != DoodleState.Jumping || StateManager.Current.GetState<DoodleState>("DoodleState") != DoodleState.Rolling)
                        {
                            StateManager.Current.SetState<bool>("HasHandObs", true);
                            StateManager.Current.SetState<bool>("DoodleWudi", true);
                        }
                    }
                }
            }
            else
            {
                if (hasObstruct)
                {
                    AudioManager.Current.PlaySoundEffect("GetObs", false);
                    hasObstruct = false;
                }
            }
            // Same handling for obstructions1, checked last.
            if (doodle.DetectCollision(obstructions1, out collisionPositions, true))
            {
                if (StateManager.Current.GetState<bool>("DoodleWudi"))
                {
                    return;
                }
                int a = StateManager.Current.GetState<int>("Lifes");
                if (a <= icon_label.Length)
                    icon_label[a - 1].Visible = false;
                StateManager.Current.SetState<int>("Lifes", --a);
                if (a <= 0)
                {
                    for (int i = obstructions.Positions.Count - 1; i >= 0; i--)
                    {
                        if (obstructions.Positions[i].X < width)
                            break;
                        obstructions.Positions.RemoveAt(i);
                    }
                    AudioManager.Current.PlaySoundEffect("DeaOfJump", false);
                    doodle.GameoverAnimation(DoodleState.Sitting);
                }
                else
                {
                    if (!hasObstruct)
                    {
                        hasObstruct = true;
                        if (StateManager.Current.GetState<DoodleState>("DoodleState") != DoodleState.Jumping || StateManager.Current.GetState<DoodleState>("DoodleState") != DoodleState.Rolling)
                        {
                            StateManager.Current.SetState<bool>("HasHandObs", true);
                            StateManager.Current.SetState<bool>("DoodleWudi", true);
                        }
                    }
                }
            }
            else
            {
                if (hasObstruct)
                {
                    AudioManager.Current.PlaySoundEffect("GetObs", false);
                    hasObstruct = false;
                }
            }
        }
        /// <summary>
        /// Chooses the obstruction set that receives a placement. With true: obstructions1 for 1, 2
        /// and 4, obstructions for 0, 3 and 7, obstructions2 for 5 and 6, so 3, 3 and 2 chances in
        /// 8. Next(8) yields only 0 to 7 and both switches cover all eight values, so a set is
        /// returned in every case.
        /// </summary>
        private Obstruction HandObsType(bool NeedObs2)
        {
            Random random = RandomManager.Current;
            int r = random.Next(8);
            if (NeedObs2)
            {
                switch (r)
                {
                    case 1:
                    case 2:
                    case 4:
                        {
                            return obstructions1;
                        }
                    case 0:
                    case 3:
                    case 7:
                        {
                            return obstructions;
                        }
                    case 5:
                    case 6:
                        {
                            return obstructions2;
                        }
                }
            }
            else
            {
                // Without obstructions2 the split is even: four values for obstructions1 and four
                // for obstructions.
                switch (r)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        {
                            return obstructions1;
                        }
                    case 0:
                    case 5:
                    case 6:
                    case 7:
                        {
                            return obstructions;
                        }
                }
            }
            return null;
        }
        #endregion
    }
}
