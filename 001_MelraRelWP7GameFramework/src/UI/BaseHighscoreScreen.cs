/*
 * Shows a paged high score screen with three scopes: a device-local list read from
 * Leaderboard.Current, and the 24H and History lists fetched online through a scores controller.
 * LoadContent builds layered labels and buttons once and then selects the Local scope. Each later
 * scope or mode change clears the rows, counts how many fit with ChangeRowNum, recreates them with
 * ChangeRankNum, places them with ChangeNameRankPosition and calls RefreshScoreList. Online
 * results arrive in scoresController_ScoresLoaded, which fills the shared Name and Score lists;
 * LoadMyRecord then fetches the player's own entry with a second controller before LoadData writes
 * rows two and onward. Gestures page the online lists or scroll the mode strip, and Update
 * disables buttons while loading, while a popup is open or while the strip is dragged.
 */
using System;
using System.Collections.Generic;
using Microsoft.Phone.Scheduler;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Scoreloop.CoreSocial.API.Model;
using Scoreloop.CoreSocial.API;
using MelraRel.WP7.GameFramework.Input;
using MelraRel.WP7.GameFramework.Sprite;
using MelraRel.WP7.GameFramework.XNA;
using MelraRel.WP7.GameFramework.UI.Control;
using System.Net;
using Microsoft.Advertising.Mobile.Xna;
using System.ComponentModel;

namespace MelraRel.WP7.GameFramework.UI
{
    /// <summary>
    /// A GameScreen that keeps the selected scope and mode, the row label lists and the paging
    /// state of its controllers in fields shared by the layout, input and result handlers below.
    /// </summary>
    public class BaseHighscoreScreen : GameScreen
    {
        /// <summary>
        /// Context cast to AEGame in LoadContent. It supplies the banner ad, the embedded content,
        /// the game modes and the current mode, and is read again by mode taps and the back key.
        /// </summary>
        private AEGame game;
        private bool modeStripDragging;
        /// <summary>
        /// Holds "Local", "24H" or "History", set by the three header handlers and compared as a
        /// string in gestures, refresh and result handling. In Local the paging buttons are hidden
        /// and the clear and profile buttons are shown.
        /// </summary>
        private string selectedScope;
        /// <summary>
        /// The mode whose scores are listed. Its ModeNo goes to the online requests, and the mode
        /// object itself goes to the local Leaderboard calls and to FormatScore.
        /// </summary>
        private GameMode selectedMode;
        /// <summary>
        /// Cleared by RefreshScoreList and set by LoadMyRecord, so the player's own record is
        /// fetched once per refresh and reused while paging.
        /// </summary>
        private bool myRecordLoaded;
        /// <summary>
        /// Taken from the game in LoadContent; ChangeRankNum reads its Session, so the screen
        /// expects a client to be present.
        /// </summary>
        private ScoreloopClient slClient;
        /// <summary>
        /// Loads the visible page and answers HasPreviousRange and HasNextRange for paging. It is
        /// created lazily and subscribed once by CreateScoresControllerIfNeeded.
        /// </summary>
        private IScoresController scoresController;
        /// <summary>
        /// A second controller used only to ask for the player's single entry, so the paging state
        /// of the page stays on scoresController.
        /// </summary>
        private IScoresController myRecordController;

        /// <summary>
        /// ZIndex values set in LoadContent run from backgroundLayer at 1 up to NoNetLayer at 11.
        /// loadingLayer, confirmLayer, TipsLayer and NoNetLayer start hidden and are shown by their
        /// handlers.
        /// </summary>
        private Layer buttonLayer, leaderBoardLayer, loadingLayer, confirmLayer, MyRecordLayer, backgroundLayer, footerLayer, LineLayer
                     , TipsLayer, ButtonLineLayer, NoNetLayer;

        /// <summary>
        /// Trophy labels for the first three rows. Index 0 is the top row and uses the trophy3
        /// texture. ChangeRankNum recreates all three whenever the rows are rebuilt.
        /// </summary>
        private Label[] trophies = new Label[3];

        /// <summary>
        /// Trophy positions for the Local layout, recorded by ChangeNameRankPosition.
        /// RefreshScoreList puts the trophies back on them, and LoadData adds MY_SCORE_ROW_HEIGHT
        /// to them for online scopes.
        /// </summary>
        private Vector2[] trophyReferencePositions = new Vector2[3];

        /// <summary>
        /// Top-left corner label. Update keeps its background in step with the Icon property.
        /// </summary>
        private Label IconLabel;

        // Fonts
        private SpriteFont font_24;
        /// <summary>
        /// font_20 draws ordinary rows, font_20_Me the row of the session's own login, font_23 the
        /// mode captions, and font_24 the text of the my-record block.
        /// </summary>
        private SpriteFont font_20;
        private SpriteFont font_23;
        private SpriteFont font_30;
        private SpriteFont font_20_Me;

        // Textures
        private Texture2D bg_25;
        /// <summary>
        /// Button textures come in pairs such as btn_clear and btn_clear_on. Pressed handlers swap
        /// in the _on texture and Released handlers put the plain one back.
        /// </summary>
        private Texture2D bg_my;
        private Texture2D bg_white;
        private Texture2D bg_white_1;
        private Texture2D btn_clear;
        private Texture2D btn_clear_on;
        private Texture2D btn_profile;
        private Texture2D btn_profile_on;
        private Texture2D bg_zhe1;
        private Texture2D bg_zhe2;
        private Texture2D bg_zhe5;
        private Texture2D bg_white_1bian;
        private Texture2D bg_white_bian;
        /// <summary>
        /// Animated spinner inside loadingLayer. The scope, result and paging handlers reset its
        /// CurrentFrame to the first frame.
        /// </summary>
        private UserSprite LoadSprite;
        private Texture2D Loading;
        private Texture2D TouXiang;
        private Texture2D trophy1;
        private Texture2D trophy2;
        private Texture2D trophy3;
        private Texture2D btn_Local;
        private Texture2D btn_Local_on;
        private Texture2D btn_24hour;
        private Texture2D btn_24hour_on;
        private Texture2D btn_History;
        private Texture2D btn_History_on;
        private Texture2D btn_ok;
        private Texture2D btn_ok_on;
        private Texture2D btn_cancel;
        private Texture2D btn_cancel_on;
        private Texture2D bg_tanchuang;
        private Texture2D bg_blue;
        private Texture2D bg_sorry;
        private Texture2D Tips_Button_Ok_On;
        private Texture2D Tips_Button_Ok;
        private Texture2D bg_clasis_1;
        private Texture2D btn_clasis_1;
        private Texture2D btn_clasis_2;
        private Texture2D btn_clasis_3;
        private Texture2D btn_get;
        private Texture2D btn_get_on;
        private Texture2D btn_get1;
        private Texture2D btn_get1_on;
        private Texture2D btn_next;
        private Texture2D btn_next_on;
        private Texture2D btn_next1;
        private Texture2D btn_next1_on;
        private Texture2D icon;
        private Texture2D bg_black1;
        private Texture2D bg_noone;

        // Content
        private EmbeddedContentManager embeddedContent;
        /// <summary>
        /// Full-screen background. LoadContent gives it an image only in portrait and a plain
        /// colour in every orientation.
        /// </summary>
        private Background background;
        /// <summary>
        /// The banner rectangle as it was before LoadContent moved the ad. The back key restores it
        /// when the screen is left. Its Height also lifts the clear and profile buttons above the
        /// banner; without a banner it keeps its default size of zero.
        /// </summary>
        private Microsoft.Xna.Framework.Rectangle lastAdDisplayRectangle;

        // Buttons
        private MelraRel.WP7.GameFramework.UI.Control.Button buttonLocal, button24Hours, buttonHistory, NoNetButton;
        /// <summary>
        /// One button per game mode. The three pressed lists hold, at the same index, the left,
        /// tiled middle and right pieces of the highlight drawn behind that button. With a single
        /// mode the pressed lists stay empty.
        /// </summary>
        private List<MelraRel.WP7.GameFramework.UI.Control.Button> modeButtons;
        private List<MelraRel.WP7.GameFramework.UI.Control.Label> modeButton_Pressed_Left;
        private List<MelraRel.WP7.GameFramework.UI.Control.Label> modeButton_Pressed_Middle;
        private List<MelraRel.WP7.GameFramework.UI.Control.Label> modeButton_Pressed_Right;

        /// <summary>
        /// Number of rows that fit the current scope, from ChangeRowNum. ChangeRankNum creates
        /// exactly this many rows and ChangeNameRankPosition positions exactly this many.
        /// </summary>
        private int rowCountPerPage;

        // MyRecord block
        private Label myRecordBackground, myAvatar, myRecordTitle, myRecord;
        /// <summary>
        /// Two pairs of tips. ShowNoRecord shows the "not yet part" pair for the player or the "no
        /// one" pair for an empty list, never both.
        /// </summary>
        private Label noRecordtips1, noRecordtips2, nooneRecordtips1, nooneRecordtips2;
        private Label myRank;

        /// <summary>
        /// Parallel row lists: index i of each list belongs to one leaderboard row. Local entries
        /// start at row 0, and online entries start at row 2 below the my-record block.
        /// </summary>
        private List<Label> nameLabels;
        private List<Label> scoreLabels;
        private List<Label> lineLabels;

        // Footer block
        private Label footerBackground;
        /// <summary>
        /// Clear and profile sit in the footer and are shown only in Local. OK and Cancel belong to
        /// the clear confirmation popup.
        /// </summary>
        private Button buttonClear, buttonOk, buttonCancel, buttonProfile;
        private Label rightTips, leftTips;
        /// <summary>
        /// Paging buttons for the online lists. LoadData shows each one only when the controller
        /// has a range in that direction.
        /// </summary>
        private Button button_Next, button_Previous;
        private Label leftBian, rightBian;
        /// <summary>
        /// Tiled edge pieces placed over the mode strip and along the row column, in portrait only.
        /// </summary>
        private Label zheLeft, zheRight;

        /// <summary>
        /// Scratch measurement of a mode button's caption, used while laying out the strip.
        /// </summary>
        private Vector2 textSize;
        /// <summary>
        /// Widths of the landscape columns. In that layout the rows, the my-record block and the
        /// footer sit to the right of left_region_width.
        /// </summary>
        private int left_region_width, right_region_width;
        public String oneModeName;
        /// <summary>
        /// While set, HandleInput ignores every gesture. It is set when the clear confirmation or
        /// the no-network popup opens, and cleared when either one closes.
        /// </summary>
        private bool dataClear;
        /// <summary>
        /// True only until the first buttonLocal_Released. LoadContent makes that call after the
        /// rows already exist, so that call skips rebuilding them.
        /// </summary>
        private bool firstCome = true;

        /// <summary>
        /// When set, LoadData places and shows the trophies and then clears it. Scope changes set
        /// it again, and so does any loaded page that has no previous range.
        /// </summary>
        bool firstLoad = true;
        /// <summary>
        /// Set once a no-record tip is shown. ShowMyRecord then does nothing until DataClear resets
        /// it.
        /// </summary>
        bool hasShowedNoRecord;
        /// <summary>
        /// Set by tapping the my-record block. The next scoresController_ScoresLoaded reads it to
        /// decide whether a short page is kept, and then clears it.
        /// </summary>
        bool findMyRecord;

        int myRecordIndex;

        /// <summary>
        /// Side margin in pixels of the portrait frame. It is also the width of the tiled edge
        /// strips and the height of the bottom strip.
        /// </summary>
        private const int PADDING = 10;
        private const int MODE_BUTTON_WIDTH = 118;
        private const int MODE_BUTTON_HEIGHT = 50;
        private const float BUTTON_LOCAL_WIDTH = 0.33f;
        private const float BUTTON_24H_WIDTH = 0.33f;
        private const int HEADER_BUTTON_HEIGHT = 72;
        /// <summary>
        /// Offset added to the trophies in online scopes, where the record block covers the first
        /// rows. In landscape it is also used as the left inset of the record text.
        /// </summary>
        private const int MY_SCORE_ROW_HEIGHT = 88;
        private const int MY_AVATAR_WIDTH = 50;
        private const float NAME_WIDTH = 0.66f;
        private const float SCORE_WIDTH = 0.34f;
        /// <summary>
        /// Height of one row. Portrait rows are laid out 45 pixels apart, which leaves a 1-pixel
        /// line between them.
        /// </summary>
        private const int ROW_HEIGHT = 44;
        private const int FOOTER_HEIGHT = 80;
        private const int FOOTER_BUTTON_HEIGHT = 41;
        private const int FOOTER_BUTTON_WIDTH = 120;

        /// <summary>
        /// Landscape layout values. H_FOOTER_HEIGHT sizes the landscape footer, and H_PADDING is
        /// its right margin; H_PADDING is also passed as the red channel of the row text colour.
        /// </summary>
        private const int H_MODE_REGION_HEIGHT = 69;
        private const int H_FOOTER_HEIGHT = 58;
        private const int H_RANK_HEIGHT = 315;
        private const int H_RANK_HEIGHT_NOAD = 395;
        private const int H_PADDING = 42;

        /// <summary>
        /// Portrait layout values. V_TOP_PADDING feeds ChangeRowNum, and V_MODE_REGION_HEIGHT sets
        /// the length of the side edge lines.
        /// </summary>
        private const int V_TOP_PADDING = 8;
        private const int V_MODE_REGION_HEIGHT = 70;
        private const int V_MODE_REGION_PADDING = 7;
        private const int V_BOOM_HEIGHT = 123;
     
        /// <summary>
        /// Optional caption for the lone mode button when the game has at most one mode. It is read
        /// in LoadContent, so it only takes effect if set before the screen loads.
        /// </summary>
        public string OneModeName
        {
            get { return oneModeName; }
            set { oneModeName = value; }
        }
        public Texture2D Background { get; set; }
        /// <summary>
        /// Update copies Icon into the corner label whenever the two differ, so the icon can be
        /// changed after loading.
        /// </summary>
        public Texture2D Icon { get; set; }
        /// <summary>
        /// Display strings for the current page, filled by RefreshScoreList for Local or by
        /// scoresController_ScoresLoaded for online scopes, then written to labels by LoadScoreList
        /// or LoadData. Entry i of Name and entry i of Score describe the same score.
        /// </summary>
        List<String> Name = new List<string>();
        List<String> Score = new List<string>();
        /// <summary>
        /// Hooks the back key so that it can close an open popup before the screen is left.
        /// </summary>
        public BaseHighscoreScreen()
        {
            BackKeyPressed += new EventHandler<CancelEventArgs>(BaseHighscoreScreen_BackKeyPressed);
        }

        /// <summary>
        /// Builds the whole screen once: the layers, the header scope buttons, the mode strip, the
        /// rows, the footer, the popups and the spinner, then registers the layers and selects
        /// Local. ChangeRowNum must run before ChangeRankNum, and ChangeRankNum before
        /// ChangeNameRankPosition, because each reads what the previous one set.
        /// </summary>
        protected override void LoadContent()
        {
            // Tap drives the buttons and the my-record lookup. The drag gestures feed
            // HandleInput's paging and strip scrolling.
            EnabledGestures = GestureType.Tap | GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.FreeDrag | GestureType.Flick;

            game = Context as AEGame;
            // Moves the banner to the bottom centre. With a width of 480 and an ad 300 wide, x =
            // (480 - 300) / 2 = 90, and y is the height minus the ad's height. The old rectangle
            // is kept for the back key.
            if (game.BannerAd != null)
            {
                lastAdDisplayRectangle = game.BannerAd.DisplayRectangle;
                game.BannerAd.DisplayRectangle = new Microsoft.Xna.Framework.Rectangle((width - lastAdDisplayRectangle.Width) / 2, height - lastAdDisplayRectangle.Height, lastAdDisplayRectangle.Width, lastAdDisplayRectangle.Height);
            }
            
            embeddedContent = game.EmbeddedContent;

            font_20 = embeddedContent.Load<SpriteFont>("highscore_20");
            font_24 = embeddedContent.Load<SpriteFont>("highscore_24");
            font_20_Me = embeddedContent.Load<SpriteFont>("highscore_20_Me");
            font_23 = embeddedContent.Load<SpriteFont>("highscore_23");
            font_30 = embeddedContent.Load<SpriteFont>("highscore_30");

            bg_blue = embeddedContent.LoadTexture2D("bg_blue", true);
            bg_25 = embeddedContent.LoadTexture2D("bg_25", true);
            bg_my = embeddedContent.LoadTexture2D("bg_my", true);
            bg_white = embeddedContent.LoadTexture2D("bg_white", true);
            bg_white_1 = embeddedContent.LoadTexture2D("bg_white_1", true);
            btn_clear = embeddedContent.LoadTexture2D("btn_clear", true);
            btn_clear_on = embeddedContent.LoadTexture2D("btn_clear_on", true);
            btn_profile = embeddedContent.LoadTexture2D("btn_profile", true);
            btn_profile_on = embeddedContent.LoadTexture2D("btn_profile_on", true);
            trophy1 = embeddedContent.LoadTexture2D("trophy1", true);
            trophy2 = embeddedContent.LoadTexture2D("trophy2", true);
            trophy3 = embeddedContent.LoadTexture2D("trophy3", true);
            bg_white_1bian = embeddedContent.LoadTexture2D("bg_white_1bian", true);
            bg_white_bian = embeddedContent.LoadTexture2D("bg_white_bian", true);
            bg_noone = embeddedContent.LoadTexture2D("bg_noone", true);
            Loading = embeddedContent.LoadTexture2D("loading", true);
            // The spinner sheet is 9 frames of 68 by 68 pixels in one row. 833333 ticks is about
            // 83 ms per frame, so one cycle takes about 0.75 s. The origin at the frame centre
            // makes Position the centre of the screen.
            LoadSprite = new UserSprite(false);
            LoadSprite.Texture = Loading;
            LoadSprite.TimeSpanPerFrame = TimeSpan.FromTicks(833333);
            LoadSprite.FrameSize = new Point(68,68);
            LoadSprite.Origin = new Vector2(34, 34);
            LoadSprite.CurrentFrame = new Point(0, 0);
            LoadSprite.SheetSize = new Point(9, 1);
            LoadSprite.Position = new Vector2(width/2, height/2);
            LoadSprite.Visible = false;

            TouXiang = embeddedContent.LoadTexture2D("bg_touxiang", true);
            btn_ok = embeddedContent.LoadTexture2D("btn_ok", true);
            btn_ok_on = embeddedContent.LoadTexture2D("btn_ok_on", true);
            btn_cancel = embeddedContent.LoadTexture2D("btn_cancel", true);
            btn_cancel_on = embeddedContent.LoadTexture2D("btn_cancel_on", true);
            bg_tanchuang = embeddedContent.LoadTexture2D("bg_tanchuang", true);
            btn_Local = embeddedContent.LoadTexture2D("btn_local", true);
            btn_Local_on = embeddedContent.LoadTexture2D("btn_local_on", true);
            btn_24hour = embeddedContent.LoadTexture2D("btn_24h", true);
            btn_24hour_on = embeddedContent.LoadTexture2D("btn_24h_on", true);
            btn_History = embeddedContent.LoadTexture2D("btn_history", true);
            btn_History_on = embeddedContent.LoadTexture2D("btn_history_on", true);
            bg_zhe1 = embeddedContent.LoadTexture2D("bg_zhe1", true);
            bg_zhe2 = embeddedContent.LoadTexture2D("bg_zhe2", true);
            bg_zhe5 = embeddedContent.LoadTexture2D("bg_zhe5", true);
            bg_sorry = embeddedContent.LoadTexture2D("bg_sorry", true);
            Tips_Button_Ok_On = embeddedContent.LoadTexture2D("btn_ok_on_pro", true);
            Tips_Button_Ok = embeddedContent.LoadTexture2D("btn_ok_pro", true);
            bg_clasis_1 = embeddedContent.LoadTexture2D("bg_clasis_1", true);
            btn_clasis_1 = embeddedContent.LoadTexture2D("btn_clasis_1", true);
            btn_clasis_2 = embeddedContent.LoadTexture2D("btn_clasis_2", true);
            btn_clasis_3 = embeddedContent.LoadTexture2D("btn_clasis_3", true);
            btn_get = embeddedContent.LoadTexture2D("btn_get", true);
            btn_get_on = embeddedContent.LoadTexture2D("btn_get_on", true);
            btn_get1 = embeddedContent.LoadTexture2D("btn_get1", true);
            btn_get1_on = embeddedContent.LoadTexture2D("btn_get1_on", true);
            btn_next = embeddedContent.LoadTexture2D("btn_next", true);
            btn_next_on = embeddedContent.LoadTexture2D("btn_next_on", true);
            btn_next1 = embeddedContent.LoadTexture2D("btn_next1", true);
            btn_next1_on = embeddedContent.LoadTexture2D("btn_next1_on", true);
            icon = embeddedContent.LoadTexture2D("icon", true);
            bg_black1 = embeddedContent.LoadTexture2D("bg_black_1", true);

            // Layers are created here with their ZIndex values, and they are registered with
            // AddLayer at the end of this method in a different order.
            backgroundLayer = new Layer(){ZIndex=1};
            footerLayer = new Layer(){ZIndex=4};
            leaderBoardLayer = new Layer(){ZIndex=2};
            MyRecordLayer = new Layer(){ZIndex=3};
            ButtonLineLayer = new Layer(){ZIndex=7};
            loadingLayer = new Layer() { ZIndex = 6, Visible = false};
            buttonLayer = new Layer(){ZIndex=5};
            confirmLayer = new Layer(){ZIndex=9, Visible=false};
            LineLayer = new Layer() { ZIndex = 8};
            TipsLayer = new Layer() { ZIndex = 10, Visible = false };
            NoNetLayer = new Layer() { ZIndex = 11, Visible = false };

            //Background assigned and add to the render list
            background = new MelraRel.WP7.GameFramework.UI.Control.Background();
            background.Color = new Color(55, 113, 135);
            background.Width = width;
            background.Height = height;
            // The background image, the header button textures and the popup art are set only in
            // portrait; landscape keeps the plain colour.
            if (width < height)
            {
                background.Image = bg_blue;
            }
            backgroundLayer.AddChild(background);

            //The Icon
            IconLabel = new Label();
            // Update replaces this background with the Icon property whenever the two differ.
            IconLabel.Background = icon;
            IconLabel.Position = new Vector2(5, 11);
            backgroundLayer.AddChild(IconLabel);

            
            // If the client is null, CreateScoresControllerIfNeeded leaves scoresController unset.
            slClient = (Context as AEGame).ScoreloopClient;
            CreateScoresControllerIfNeeded();

            //The classic tabbar
            Label label = new Label();
            // Tiled strip at y 80, 50 pixels high, behind the mode buttons that HandleInput lets
            // the user drag sideways.
            label.Background = bg_clasis_1;
            label.Width = width;
            label.Height = 50;
            label.TileBackground = true;
            label.Position = new Vector2(4, 80);
            backgroundLayer.AddChild(label);

            // Init the three mode label
            buttonLocal = new MelraRel.WP7.GameFramework.UI.Control.Button();
            buttonLocal.Name = "Button_Local";
            // Each header button switches scope on release. Their textures are swapped between
            // plain and _on by the three scope handlers.
            buttonLocal.Released += new EventHandler<TouchEventArgs>(buttonLocal_Released);
            buttonLayer.AddChild(buttonLocal);

            button24Hours = new MelraRel.WP7.GameFramework.UI.Control.Button();
            button24Hours.Name = "Button_24h";
            button24Hours.Released += new EventHandler<TouchEventArgs>(button24Hours_Released);
            buttonLayer.AddChild(button24Hours);

            buttonHistory = new MelraRel.WP7.GameFramework.UI.Control.Button();
            buttonHistory.Name = "Button_History";
            buttonHistory.Released += new EventHandler<TouchEventArgs>(buttonHistory_Released);
            buttonLayer.AddChild(buttonHistory);


            if (width < height)
            {
                buttonLocal.Background = btn_Local;
                button24Hours.Background = btn_24hour;
                buttonHistory.Background = btn_History;
            }

            // Init the mode button
            modeButtons = new List<MelraRel.WP7.GameFramework.UI.Control.Button>();
            modeButton_Pressed_Left = new List<Label>();
            modeButton_Pressed_Middle = new List<Label>();
            modeButton_Pressed_Right = new List<Label>();

            // With zero or one mode, a single caption button is made with no Released handler and
            // no highlight pieces. GameModes[0] is read, so at least one mode is expected.
            // OneModeName, if set, replaces the mode's name as the caption.
            if (game.GameModes.Length <= 1)
            {
                String name;
                if (!String.IsNullOrEmpty(OneModeName))
                {
                    name = OneModeName;
                }
                else
                {
                    name = game.GameModes[0].ModeName;
                }
                modeButtons.Add(new MelraRel.WP7.GameFramework.UI.Control.Button()
                {
                    Text = name,
                    Color = new Color(108, 108, 108),
                    Font = font_23,
                    Alignment = AlignmentType.Center,
                    PaddingLeft = 0,
                    TextShadowColor = new Color(255, 255, 255),
                    TextShadowWidth = 1f,
                });
                buttonLayer.AddChild(modeButtons[0]);
                selectedMode = game.GameModes[0];

            }
            else
            {

                // Each mode gets a button and three hidden highlight pieces at the same index. The
                // mode whose ModeNo equals the game's current mode is highlighted and becomes
                // selectedMode.
                for (int i = 0; i < game.GameModes.Length; i++)
                {
                    modeButtons.Add(new MelraRel.WP7.GameFramework.UI.Control.Button()
                    {
                        Text = game.GameModes[i].ModeName,
                        Color = new Color(108, 108, 108),
                        Font = font_23,
                        Alignment = AlignmentType.Center,
                        PaddingLeft = 15,
                        TextShadowColor = new Color(255, 255, 255),
                        TextShadowWidth = 1f,
                    });
                    // Only multi-mode buttons react to a release. modeButton_Released finds which
                    // one was released by comparing the sender.
                    modeButtons[i].Released += new EventHandler<TouchEventArgs>(modeButton_Released);

                    buttonLayer.AddChild(modeButtons[i]);

                    modeButton_Pressed_Left.Add(new Label()
                    {
                        Background = btn_clasis_1,
                        Visible = false
                    });
                    modeButton_Pressed_Middle.Add(new Label()
                    {
                        Background = btn_clasis_3,
                        Height = 46,
                        TileBackground = true,
                        Visible = false
                    });

                    modeButton_Pressed_Right.Add(new Label()
                    {
                        Background = btn_clasis_2,
                        Visible = false
                    });
                    backgroundLayer.AddChild(modeButton_Pressed_Left[i]);
                    backgroundLayer.AddChild(modeButton_Pressed_Middle[i]);
                    backgroundLayer.AddChild(modeButton_Pressed_Right[i]);

                    // A highlighted caption is white with a grey shadow; the others stay grey with
                    // a white shadow, matching modeButton_Released.
                    if (game.GameModes[i].ModeNo == game.CurrentGameMode.ModeNo)
                    {
                        modeButton_Pressed_Left[i].Visible = true;
                        modeButton_Pressed_Middle[i].Visible = true;
                        modeButton_Pressed_Right[i].Visible = true;

                        modeButtons[i].Color = Color.White;
                        modeButtons[i].TextShadowColor = new Color(90, 90, 90);
                        selectedMode = game.GameModes[i];
                    }
                }
            }
            // Right and left tips
            rightTips = new Label();
            // Arrow tips at both ends of the strip mark that buttons are scrolled out of view on
            // that side.
            rightTips.Background = btn_next1_on;
            rightTips.Position = new Vector2(452, 95);
            // In landscape the tips keep this count-based state. In portrait it is replaced below
            // by the actual visibility of the end buttons.
            if (modeButtons.Count > 4)
            {
                rightTips.Visible = true;
            }
            else
            {
                rightTips.Visible = false;
            }
            LineLayer.AddChild(rightTips);

            leftTips = new Label();
            leftTips.Background = btn_get1_on;
            leftTips.Position = new Vector2(11, 95);
            leftTips.Visible = false;
            LineLayer.AddChild(leftTips);

            // calculate rows
            ChangeRowNum(1);

            // Portrait layout of the edge strips, the header buttons and the mode strip. The tiled
            // zhe strips cover the margins at both ends of the mode strip.
            if (width <= height)
            {
                // Init the left and right bian
                this.zheLeft = new Label();
                zheLeft.Background = this.bg_zhe1;
                zheLeft.Width = PADDING;
                zheLeft.Height = 50;
                zheLeft.Position = new Vector2(0, 80);
                zheLeft.TileBackground = true;
                LineLayer.AddChild(zheLeft);

                this.zheRight = new Label();
                zheRight.Background = this.bg_zhe1;
                zheRight.Width = PADDING;
                zheRight.Height = 50;
                zheRight.Position = new Vector2(width - PADDING + 2, 80);
                zheRight.TileBackground = true;
                LineLayer.AddChild(zheRight);

                leftBian = new Label();
                leftBian.Background = bg_white_1bian;
                leftBian.TileBackground = true;
                // The side lines start at y 82 and are height - 8 - 70 pixels long.
                leftBian.Height = height - 8 - V_MODE_REGION_HEIGHT;
                leftBian.Width = 1;
                leftBian.Position = new Vector2(8, 82);
                LineLayer.AddChild(leftBian);

                rightBian = new Label();
                rightBian.Background = bg_white_1bian;
                rightBian.TileBackground = true;
                rightBian.Height = height - 8 - V_MODE_REGION_HEIGHT;
                rightBian.Width = 1;
                rightBian.Position = new Vector2(width - PADDING + 1, 82);
                LineLayer.AddChild(rightBian);



                // Init the three top labels
                buttonLocal.Width = (int)(BUTTON_LOCAL_WIDTH * (width - 20 - 68));
                // Header widths for a width of 480: 480 - 20 - 68 = 392, and 0.33 × 392 gives 129
                // for Local and for 24H; History takes the remaining 134. The three buttons sit at
                // x 78, 208 and 338, one pixel apart.
                buttonLocal.Height = HEADER_BUTTON_HEIGHT;
                buttonLocal.Position = new Vector2(78, 12);

                button24Hours.Width = (int)(BUTTON_24H_WIDTH * (width - 20 - 68));
                button24Hours.Height = HEADER_BUTTON_HEIGHT;
                button24Hours.Position = buttonLocal.Position + new Vector2(buttonLocal.Width + 1, 0);

                buttonHistory.Width = width - 68 - 20 - buttonLocal.Width - button24Hours.Width;
                buttonHistory.Height = HEADER_BUTTON_HEIGHT;
                buttonHistory.Position = button24Hours.Position + new Vector2(button24Hours.Width + 1, 0);

                // Each mode button is 1.5 times its caption width plus padding on both sides. For
                // a caption 60 wide with PaddingLeft 15, the button is 90 + 30 = 120 wide, and the
                // middle highlight piece is 60 + (120 - 60) / 2 - 30 = 60 wide, with the left
                // piece starting 7 pixels in.
                for (int i = 0; i < modeButtons.Count; i++)
                {
                    textSize = modeButtons[i].Font.MeasureString(modeButtons[i].Text);
                    modeButtons[i].Width = (int)(textSize.X * 1.5) + 2 * modeButtons[i].PaddingLeft;
                    modeButtons[i].Height = 50;
                    if (i != 0)
                    {
                        modeButtons[i].Position = modeButtons[i - 1].Position + new Vector2(modeButtons[i - 1].Width, 0);
                    }
                    else
                    {
                        // The first button starts at x 10 when there are several modes, or at x 5
                        // when it is the lone caption.
                        if (modeButtons.Count != 1)
                        {
                            modeButtons[i].Position = new Vector2(10, 82);
                        }
                        else
                        {
                            modeButtons[i].Position = new Vector2(5, 82);
                        }
                        
                    }
                    // Highlight pieces exist only with several modes, so they are positioned only
                    // then.
                    if (modeButtons.Count != 1)
                    {
                        modeButton_Pressed_Middle[i].Width = (int)textSize.X + (modeButtons[i].Width - (int)textSize.X) / 2 - 2 * modeButtons[i].PaddingLeft;
                        modeButton_Pressed_Left[i].Position = modeButtons[i].Position + new Vector2(modeButtons[i].PaddingLeft / 2, 2);
                        modeButton_Pressed_Middle[i].Position = modeButton_Pressed_Left[i].Position + new Vector2(modeButton_Pressed_Left[i].Width, 0);
                        modeButton_Pressed_Right[i].Position = modeButton_Pressed_Middle[i].Position + new Vector2(modeButton_Pressed_Middle[i].Width, 0);
                    }
                }

                // A mode button is hidden when its right edge would fall left of x 12 or past
                // width - PADDING.
                for (int i = 0; i < modeButtons.Count; i++)
                {
                    if (modeButtons[i].Position.X < PADDING - modeButtons[i].Width+2 || modeButtons[i].Position.X > width - PADDING-modeButtons[i].Width)
                    {
                        modeButtons[i].Visible = false;
                    }
                    else
                    {
                        modeButtons[i].Visible = true;
                    }
                }
                // The end tips reflect the visibility of the first and last buttons; this reads
                // modeButtons[0], so at least one button must exist.
                if (modeButtons[0].Visible == false)
                {
                    leftTips.Visible = true;
                }
                else
                {
                    leftTips.Visible = false;
                }
                if (modeButtons[modeButtons.Count-1].Visible == false)
                {
                    rightTips.Visible = true;
                }
                else
                {
                    rightTips.Visible = false;
                }
            
            }
            
            nameLabels = new List<Label>();
            scoreLabels = new List<Label>();
            lineLabels = new List<Label>();
            // Builds the first set of rows for Local, with the footer row reserved by the
            // ChangeRowNum(1) above.
            ChangeRankNum();

            // The footer is FOOTER_HEIGHT tall in portrait and H_FOOTER_HEIGHT tall in landscape;
            // ChangeNameRankPosition sets its width and position.
            if (width < height)
            {
                // Add footer layer first, so it will be under the other labels
                footerBackground = new Label()
                {
                    Background = bg_25,
                    TileBackground = true,
                    Height = FOOTER_HEIGHT
                };
            }
            else
            {
                footerBackground = new Label()
                {
                    Background = bg_25,
                    TileBackground = true,
                    Height = H_FOOTER_HEIGHT
                };
            }
            footerLayer.AddChild(footerBackground);

            // The bottom edges of Clear and Profile sit at the height minus the banner height,
            // just above the banner.
            if (width < height)
            {
                buttonClear = new Button()
                {
                    Background = btn_clear,
                    Position = new Vector2(30, height - lastAdDisplayRectangle.Height - btn_clear.Height)
                };


                buttonProfile = new Button()
                {
                    Background = btn_profile,
                    Position = new Vector2(width - PADDING - 20 - btn_profile.Width, height - lastAdDisplayRectangle.Height - btn_profile.Height)
                };
            }
            else
            {
                buttonClear = new Button()
                {
                    Background = btn_clear,
                    Position = new Vector2(left_region_width + 30, height - lastAdDisplayRectangle.Height - btn_profile.Height)
                };


                buttonProfile = new Button()
                {
                    Background = btn_profile,
                    Position = new Vector2(width - H_PADDING - 30 - btn_profile.Width, height - lastAdDisplayRectangle.Height - btn_profile.Height)
                };
            }

            // Pressed and Released only swap textures, except the Released handlers, which also
            // open the confirmation or the profile screen.
            buttonClear.Pressed += new EventHandler<TouchEventArgs>(buttonClear_Pressed);
            buttonClear.Released += new EventHandler<TouchEventArgs>(buttonClear_Released);
            buttonProfile.Pressed += new EventHandler<TouchEventArgs>(buttonProfile_Pressed);
            buttonProfile.Released += new EventHandler<TouchEventArgs>(buttonProfile_Released);

            buttonLayer.AddChild(buttonClear);
            buttonLayer.AddChild(buttonProfile);

            // Next and previous buttons
            button_Next = new Button();
            button_Next.Background = this.btn_next;

            button_Previous = new Button();
            button_Previous.Background = this.btn_get;

            // The paging buttons get fixed positions in portrait only. LoadData decides their
            // visibility from the controller's ranges.
            if (width < height)
            {
                button_Previous.Position = new Vector2(13, 654);
                button_Next.Position = new Vector2(369, 654);
            }


            button_Previous.Pressed += new EventHandler<TouchEventArgs>(button_Previous_Pressed);
            button_Previous.Released += new EventHandler<TouchEventArgs>(button_Previous_Released);
            button_Next.Pressed += new EventHandler<TouchEventArgs>(button_Next_Pressed);
            button_Next.Released += new EventHandler<TouchEventArgs>(button_Next_Released);

            buttonLayer.AddChild(button_Previous);
            buttonLayer.AddChild(button_Next);

            // Positions the rows, trophies, record block and footer. It needs footerBackground,
            // which is created above.
            ChangeNameRankPosition();

            // The confirmation popup button
            buttonOk = new Button();
            buttonOk.Background = btn_ok;
            if (width < height)
            {
                buttonOk.Position = new Vector2(95, 478);
            }
            else
            {
                // Landscape popup positions scale from an 800 by 480 layout, for example x = 303 ×
                // width / 800.
                buttonOk.Position = new Vector2(303 * width / 800, 288 * height / 480);
            }
            buttonOk.Pressed += new EventHandler<TouchEventArgs>(buttonOk_Pressed);
            buttonOk.Released += new EventHandler<TouchEventArgs>(buttonOk_Released);

            buttonCancel = new Button();
            buttonCancel.Background = btn_cancel;
            buttonCancel.Width = buttonOk.Width;
            if (width < height)
            {
                buttonCancel.Position = new Vector2(300, 478);
            }
            else
            {
                buttonCancel.Position = new Vector2(515 * width / 800, 288 * height / 480);
            }
            buttonCancel.Pressed += new EventHandler<TouchEventArgs>(buttonCancel_Pressed);
            buttonCancel.Released += new EventHandler<TouchEventArgs>(buttonCancel_Released);

            // The popup artwork is set only in portrait.
            Label confirmBackground = new Label();
            if (width < height)
            {
                confirmBackground.Background = bg_tanchuang;
                confirmBackground.Position = new Vector2(71, 281);
            }
            // A full-screen tiled dark label. The same instance is added to the confirmation layer
            // and later to the no-network layer.
            Label dark = new Label();
            if (width < height)
            {
                dark.Background = bg_black1;
                dark.Width = width;
                dark.Height = height;
                dark.TileBackground = true;
                dark.Position = new Vector2(0, 0);
               
            }
          

            // Popup contents in back-to-front order: the dark cover, the box, then the two
            // buttons.
            confirmLayer.AddChild(dark);
            confirmLayer.AddChild(confirmBackground);
            confirmLayer.AddChild(buttonOk);
            confirmLayer.AddChild(buttonCancel);

            loadingLayer.AddChild(LoadSprite);
           
            //The Nonet button and Layer
            NoNetButton = new Button();
            NoNetButton.Background = btn_ok;
            if (width < height)
            {
                // At a width of 480, 200 × width / 480 places the no-network OK button at x 200.
                NoNetButton.Position = new Vector2(200 * width / 480, 434 * height / 800);
            }
            else
            {
                NoNetButton.Position = new Vector2(303 * width / 800, 288 * height / 480);
            }
            Label SorryBackground = new Label();
            if (width < height)
            {
                SorryBackground.Background = bg_sorry;
                SorryBackground.Position = new Vector2(42, 252);
            }
            NoNetButton.Pressed += new EventHandler<TouchEventArgs>(NoNetButton_Pressed);
            NoNetButton.Released += new EventHandler<TouchEventArgs>(NoNetButton_Released);
            // The no-network popup reuses the dark label from the confirmation popup.
            NoNetLayer.AddChild(dark);
            NoNetLayer.AddChild(SorryBackground);
            NoNetLayer.AddChild(NoNetButton);

            // All layers are registered here; each popup layer stays hidden until its handler
            // shows it.
            AddLayer(backgroundLayer);
            AddLayer(footerLayer);
            AddLayer(buttonLayer);
            AddLayer(leaderBoardLayer);
            AddLayer(MyRecordLayer);
            AddLayer(loadingLayer);
            AddLayer(confirmLayer);
            AddLayer(ButtonLineLayer);
            AddLayer(LineLayer);
            AddLayer(TipsLayer);
            AddLayer(NoNetLayer);

            // Selects Local as the starting scope. Because firstCome is still true, this call only
            // refreshes and does not rebuild the rows made above.
            buttonLocal_Released(this, TouchEventArgs.Empty);
            base.LoadContent();

        }
        /// <summary>
        /// Reads gestures after the base screen has handled input. Horizontal drags over the mode
        /// strip scroll it, drags over the rows page the online lists, and a tap on the record
        /// block loads the player's page. Every case acts only in portrait. A return inside the
        /// loop ends the whole method, so later gestures queued in the same frame are skipped.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // An open confirmation or no-network popup stops all gesture handling here.
            if (dataClear)
            {
                return;
            }
            // Update keeps the scope, mode, clear and profile buttons disabled while
            // modeStripDragging is set. It clears only once no finger touches the screen.
            if (input.TouchState.Count == 0)
            {
                modeStripDragging = false;
            }
            for (int gestureIndex = 0; gestureIndex < input.Gestures.Count; gestureIndex++)
            {
                GestureSample gesture = input.Gestures[gestureIndex];
                switch (gesture.GestureType)
                {

                    #region Horizontal Drag Gesture
                    case GestureType.HorizontalDrag:
                       
                        if (width < height)
                        {
                            // A horizontal drag sample with no x movement ends input handling for
                            // this frame.
                            if (gesture.Delta.X == 0)
                            {
                                return;
                            }
                            // The strip band is x inside the side margins and y between 80 and
                            // 150.
                            if (gesture.Position.X > 10 && gesture.Position.X < width - PADDING && gesture.Position.Y > 80 && gesture.Position.Y <150)
                            {
                                modeStripDragging = true;
                                // If no mode button reaches past the right or the left edge, the
                                // strip already fits and is not scrolled.
                                for (int i = 0; i < modeButtons.Count; i++)
                                {
                                    if (modeButtons[i].Position.X + modeButtons[i].Width > width || modeButtons[i].Position.X < 0)
                                    {
                                        break;
                                    }
                                    if (i == modeButtons.Count - 1)
                                    {
                                        return;
                                    }
                                }
                                // Every button moves by the drag delta, and its highlight pieces
                                // are derived again from the button position so they stay aligned.
                                for (int i = 0; i < modeButtons.Count; i++)
                                {
                                    modeButtons[i].Position = new Vector2(modeButtons[i].Position.X + gesture.Delta.X, modeButtons[i].Position.Y);
                                    modeButton_Pressed_Left[i].Position = modeButtons[i].Position + new Vector2(modeButtons[i].PaddingLeft / 2, 2);
                                    modeButton_Pressed_Middle[i].Position = modeButton_Pressed_Left[i].Position + new Vector2(modeButton_Pressed_Left[i].Width, 0);
                                    modeButton_Pressed_Right[i].Position = modeButton_Pressed_Middle[i].Position + new Vector2(modeButton_Pressed_Middle[i].Width, 0);
                                }
                                // If the first button has moved right of x 10, the strip is packed
                                // again from x 10, one button after another.
                                if (modeButtons[0].Position.X > 10)
                                {
                                    for (int i = 0; i < modeButtons.Count; i++)
                                    {
                                        if (i == 0)
                                        { 
                                            modeButtons[i].Position = new Vector2(10, 80);
                                        }
                                        else
                                        {
                                            modeButtons[i].Position = modeButtons[i-1].Position + new Vector2(modeButtons[i-1].Width, 0);
                                        }
                                        modeButton_Pressed_Left[i].Position = modeButtons[i].Position + new Vector2(modeButtons[i].PaddingLeft / 2, 2);
                                        modeButton_Pressed_Middle[i].Position = modeButton_Pressed_Left[i].Position + new Vector2(modeButton_Pressed_Left[i].Width, 0);
                                        modeButton_Pressed_Right[i].Position = modeButton_Pressed_Middle[i].Position + new Vector2(modeButton_Pressed_Middle[i].Width, 0);
                                    }
                                }
                                // If the last button has moved left of width - PADDING - its
                                // width, the strip is packed again from the right. At a width of
                                // 480 with a last button 120 wide, that button goes to x 350, and
                                // each earlier button goes to the next one's x minus its own width
                                // plus one.
                                if (modeButtons[modeButtons.Count-1].Position.X < width - PADDING - modeButtons[modeButtons.Count-1].Width)
                                {
                                    for (int i = modeButtons.Count-1; i >= 0; i--)
                                    {
                                        if (i == modeButtons.Count-1)
                                        {
                                            modeButtons[i].Position = new Vector2(width-PADDING-modeButtons[i].Width, 80);
                                        }
                                        else
                                        {
                                            modeButtons[i].Position = modeButtons[i + 1].Position - new Vector2(modeButtons[i].Width-1,0);
                                        }
                                        modeButton_Pressed_Left[i].Position = modeButtons[i].Position + new Vector2(modeButtons[i].PaddingLeft / 2, 2);
                                        modeButton_Pressed_Middle[i].Position = modeButton_Pressed_Left[i].Position + new Vector2(modeButton_Pressed_Left[i].Width, 0);
                                        modeButton_Pressed_Right[i].Position = modeButton_Pressed_Middle[i].Position + new Vector2(modeButton_Pressed_Middle[i].Width, 0);
                                    }
                                }
                                // Visibility is recomputed as in LoadContent, but the left test
                                // here has no +2 margin.
                                for (int i = 0; i < modeButtons.Count; i++)
                                {
                                    if (modeButtons[i].Position.X < PADDING - modeButtons[i].Width || modeButtons[i].Position.X > width - PADDING-modeButtons[i].Width)
                                    {
                                        modeButtons[i].Visible = false;
                                    }
                                    else
                                    {
                                        modeButtons[i].Visible = true;
                                    }
                                }
                                // The left tip shows whenever the first button starts left of x
                                // 10; the right tip follows the last button's visibility.
                                if (modeButtons[0].Position.X < 10)
                                {
                                    leftTips.Visible = true;
                                }
                                else
                                {
                                    leftTips.Visible = false;
                                }
                                if (modeButtons[modeButtons.Count - 1].Visible == false)
                                {
                                    rightTips.Visible = true;
                                }
                                else
                                {
                                    rightTips.Visible = false;
                                }
                            }
                            // The row band lies below y 130 and above the footer, and only online
                            // scopes page. A rightward drag loads the previous range and a
                            // leftward one the next range; at either end the method returns. A
                            // drag between y 130 and 150 lies in both bands.
                            if (gesture.Position.X > 10 && gesture.Position.X < width - PADDING && gesture.Position.Y > 130 && gesture.Position.Y < height - footerBackground.Height && selectedScope != "Local")
                            {
                                if (gesture.Delta.X > 0)
                                {
                                    if (scoresController.HasPreviousRange)
                                    {
                                        button_Previous_Released(this, TouchEventArgs.Empty);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                if (gesture.Delta.X < 0)
                                {

                                    if (scoresController.HasNextRange)
                                    {
                                        button_Next_Released(this, TouchEventArgs.Empty);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                        break;
                    #endregion
                    #region Vertical Drag Gesture
                    // Vertical drags page like horizontal ones, treating a downward or rightward
                    // delta as previous and an upward or leftward one as next. Every drag sample
                    // can call a paging handler, whose IsProcessing check drops samples while a
                    // request is running.
                    case GestureType.VerticalDrag:	
                        if (width < height)
                        {
                            if (gesture.Position.X > 10 && gesture.Position.X < width - PADDING && gesture.Position.Y > 130 && gesture.Position.Y < height - footerBackground.Height && selectedScope != "Local")
                            {
                                if (gesture.Delta.Y > 0 || gesture.Delta.X > 0)
                                {
                                    if (scoresController.HasPreviousRange)
                                    {
                                        button_Previous_Released(this, TouchEventArgs.Empty);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                if (gesture.Delta.Y < 0 || gesture.Delta.X < 0)
                                {

                                    if (scoresController.HasNextRange)
                                    {
                                        button_Next_Released(this, TouchEventArgs.Empty);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                        break;
                    #endregion
                    #region Tap Gesture
                    case GestureType.Tap:
                        if (width < height)
                        {
                            // A tap in y 130 to 220 while the record text is visible sets
                            // findMyRecord and asks the main controller for scores with the
                            // session user and a count of 11 in the current scope's list.
                            if (gesture.Position.X > 10 && gesture.Position.X < width - PADDING && gesture.Position.Y > 130 && gesture.Position.Y < 220 && this.myRecord.Visible == true)
                            {
                                this.findMyRecord = true;
                                CreateScoresControllerIfNeeded();
                                // A tap while a request is running is ignored.
                                if (scoresController.IsProcessing) { return; }
                                ToggleLoadingBar(true);
                                // 24H reads the last-24-hour list and History the global list, the
                                // same lists RefreshScoreList uses.
                                if (this.selectedScope == "24H")
                                {
                                    this.scoresController.LoadScores(scoresController.Last24hTimeSearchList, slClient.Session.User, 11, selectedMode.ModeNo);
                                }
                                else if (this.selectedScope == "History")
                                {
                                    this.scoresController.LoadScores(scoresController.GlobalSearchList, slClient.Session.User, 11, selectedMode.ModeNo);
                                }

                            }
                        }
                        break;
                    #endregion
                    #region Free Drag Gesture
                    // Free drags page exactly as vertical drags do.
                    case GestureType.FreeDrag:
                        if (width < height)
                        {
                            if (gesture.Position.X > 10 && gesture.Position.X < width - PADDING && gesture.Position.Y > 130 && gesture.Position.Y < height - footerBackground.Height && selectedScope != "Local")
                            {
                                if (gesture.Delta.Y > 0 || gesture.Delta.X > 0)
                                {
                                    if (scoresController.HasPreviousRange)
                                    {
                                        button_Previous_Released(this, TouchEventArgs.Empty);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                if (gesture.Delta.Y < 0 || gesture.Delta.X < 0)
                                {
                                    if (scoresController.HasNextRange)
                                    {
                                        button_Next_Released(this, TouchEventArgs.Empty);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                        break;
                    #endregion
                }
            }
        }
        /// <summary>
        /// Recomputes which buttons are enabled every frame from the loading state, the popups and
        /// the strip drag, then lets the base screen update the layers.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            if (IconLabel.Background != Icon)
            {
                IconLabel.Background = Icon;
            }
            // While loading, both paging buttons are disabled and the spinner sprite is made
            // visible.
            if (loadingLayer.Visible == true)
            {
                
                this.button_Next.Enabled = false;
                this.button_Previous.Enabled = false;
                this.LoadSprite.Visible = true;
            }
            else
            {
                this.button_Next.Enabled = true;
                this.button_Previous.Enabled = true;
            }

            // Scope, mode, clear and profile buttons are disabled while either popup is open or
            // the strip is being dragged, and enabled again otherwise.
            if (NoNetLayer.Visible == true || confirmLayer.Visible == true || modeStripDragging == true)
            {
                for (int i = 0; i < modeButtons.Count; i++)
                {
                    modeButtons[i].Enabled = false;
                }
                buttonLocal.Enabled = false;
                button24Hours.Enabled = false;
                buttonHistory.Enabled = false;
                buttonClear.Enabled = false;
                this.buttonProfile.Enabled = false;
            }
            else
            {
                for (int i = 0; i < modeButtons.Count; i++)
                {
                    modeButtons[i].Enabled = true;
                }
                buttonLocal.Enabled = true;
                button24Hours.Enabled = true;
                buttonHistory.Enabled = true;
                buttonClear.Enabled = true;
                this.buttonProfile.Enabled = true;
            }
            base.Update(elapsedTime, totalTime);
        }
        /// <summary>
        /// Drawing is left to the base screen, which draws the registered layers.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }
        /// <summary>
        /// Acquire the components of the specified game mode from the local high score list and display
        /// </summary>
        #region Private Functions
        private void LoadScoreList()
        {

            // Writes the Local list to the rows. An empty local list for the mode shows the no-one
            // tip instead. Trophies show on the first min(3, count) rows: with two entries,
            // trophies 0 and 1 show and trophy 2 stays hidden. Rows are filled from Name and Score
            // starting at row 0, each passed through Elide with its label's inner width, and
            // filling stops at the first row without an entry.
            List<GameData>list= Leaderboard.Current.GetList(this.selectedMode);// High scores in a particular mode Collection
            if (list.Count==0)
            {
                ShowNoRecord(true, false);
                return;
            }

            if (selectedScope == "Local")
            {
                for (int i = 0; i < trophies.Length; i++)
                {
                    if(list.Count>=trophies.Length)
                    {
                        trophies[i].Visible = true;
                    }
                    else
                    {
                        if(i<list.Count)
                        trophies[i].Visible = true;
                    }
                }
            }

            // Local rows start at index 0 because no record block is shown in this scope.
            for (int i = 0; i < nameLabels.Count; i++)
            {
                if (Name.Count != 0 && i < Name.Count)
                {
                    nameLabels[i].Text = Name[i].Elide(nameLabels[i].Width - nameLabels[i].PaddingLeft, nameLabels[i].Font);
                    scoreLabels[i].Text = Score[i].Elide(scoreLabels[i].Width - scoreLabels[i].PaddingLeft - scoreLabels[i].PaddingRight, scoreLabels[i].Font);
                }
                else
                {                   
                    return;
                }
            }
        }

        /// <summary>
        /// Starts loading the selected scope and mode. It shows the spinner, puts the trophies back
        /// at their reference positions hidden, and blanks the record text. Clearing myRecordLoaded
        /// makes the next online page fetch the player's record again. Local finishes within this
        /// call; online scopes end in scoresController_ScoresLoaded or
        /// scoresController_RequestFailed.
        /// </summary>
        public void RefreshScoreList()
        {
            ToggleLoadingBar(true);

            for (int i = 0; i < trophies.Length; i++)
            {
                trophies[i].Position = trophyReferencePositions[i];
                trophies[i].Visible = false;
            }
            myRecordTitle.Text = string.Empty;
            myRecord.Text = string.Empty;
            myRank.Text = string.Empty;

            myRecordLoaded = false;
            
            
            switch (selectedScope)
            {
                case "Local":
                    List<GameData> gameData = Leaderboard.Current.GetList(this.selectedMode);
                    for (int i = 0; i < gameData.Count; i++)
                    {
                        // Local entries read as rank, two spaces, nickname, and scores are
                        // formatted with each entry's own mode. Name and Score are appended to, so
                        // callers clear them first.
                        Name.Add(string.Format("{0}  {1}", gameData[i].Rank.ToString(), gameData[i].Nickname));
                        Score.Add(Leaderboard.Current.FormatScore(gameData[i].Mode, gameData[i].Score));
                    }
                    LoadScoreList();
                    ToggleLoadingBar(false);
                break;
                case "24H":
                    CreateScoresControllerIfNeeded();
                    // Both online scopes request Range(0, 11) of their list for the mode's number.
                    // The answer arrives later through the controller's events.
                    scoresController.LoadScores(scoresController.Last24hTimeSearchList, new Scoreloop.CoreSocial.API.Range(0, 11), selectedMode.ModeNo);
                    break;
                case "History":
                    CreateScoresControllerIfNeeded();
                    scoresController.LoadScores(scoresController.GlobalSearchList, new Scoreloop.CoreSocial.API.Range(0, 11), selectedMode.ModeNo);
                    break;

            }
        }
        #endregion

        #region Scoreloop Implementation
        /// <summary>
        /// Starts an asynchronous read of the avatar image at an absolute URL;
        /// webClient_OpenReadCompleted turns the result into the avatar texture.
        /// </summary>
        private void DownloadAvatar(String url)
        {
            Uri uri = new Uri(url, UriKind.Absolute);
            WebClient webClient = new WebClient();
            webClient.OpenReadAsync(uri);
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
        }

        /// <summary>
        /// Decodes the downloaded stream into a texture, converts it with
        /// ConvertToPremultipliedAlpha and shows it as a tiled 50 by 50 avatar. Reading e.Result
        /// throws when the download failed, and FromStream throws on data it cannot decode; the
        /// catch then leaves the avatar as it was.
        /// </summary>
        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                Texture2D texture;
                using (System.IO.Stream data = e.Result)
                {
                    texture = Texture2D.FromStream((Context as AEGame).GraphicsDevice, data);
                }
                myAvatar.Background = texture.ConvertToPremultipliedAlpha();
                myAvatar.Width = 50;
                myAvatar.Height = 50;
                myAvatar.TileBackground = true;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows or hides the record block together with its layer. The guard keeps a shown
        /// no-record tip in place until DataClear resets hasShowedNoRecord.
        /// </summary>
        private void ShowMyRecord(bool isShow)
        {
            if (hasShowedNoRecord == false)
            {
                this.MyRecordLayer.Visible = isShow;
                this.myRecordBackground.Visible = isShow;
                this.myAvatar.Visible = isShow;
                this.myRecordTitle.Visible = isShow;
                this.myRecord.Visible = isShow;
                this.myRank.Visible = isShow;
            }
        }

        /// <summary>
        /// With isShow true, me true shows the avatar with the "not yet part" tips, and me false
        /// hides the avatar and shows the "no one" tips. With isShow false, all four tips are
        /// hidden along with the block, and hasShowedNoRecord is left unchanged.
        /// </summary>
        private void ShowNoRecord(bool isShow, bool me)
        {
            this.MyRecordLayer.Visible = isShow;
            this.myRecordBackground.Visible = isShow;
            this.myAvatar.Visible = isShow;
            if (isShow == true)
            {
                hasShowedNoRecord = true;
                if (me)
                {
                    this.noRecordtips1.Visible = isShow;
                    this.noRecordtips2.Visible = isShow;
                    this.nooneRecordtips1.Visible = !isShow;
                    this.nooneRecordtips2.Visible = !isShow;
                }
                else
                {
                    this.myAvatar.Visible = !isShow;
                    this.noRecordtips1.Visible = !isShow;
                    this.noRecordtips2.Visible = !isShow;
                    this.nooneRecordtips1.Visible = isShow;
                    this.nooneRecordtips2.Visible = isShow;
                }
                
            }
            else
            {
                this.noRecordtips1.Visible = isShow;
                this.noRecordtips2.Visible = isShow;
                this.nooneRecordtips1.Visible = isShow;
                this.nooneRecordtips2.Visible = isShow;
            }
        }
        /// <summary>
        /// Creates the main controller at most once and subscribes its two handlers once; with no
        /// client it does nothing.
        /// </summary>
        private void CreateScoresControllerIfNeeded()
        {
            if (slClient != null)
            {
                if (scoresController == null)
                {
                    scoresController = slClient.CreateScoresController();
                    scoresController.RequestFailed += new EventHandler<RequestControllerEventArgs<IRequestController>>(scoresController_RequestFailed);
                    scoresController.ScoresLoaded += new EventHandler<RequestControllerEventArgs<IScoresController>>(scoresController_ScoresLoaded);
                }
            }
        }
        /// <summary>
        /// Creates the record controller at most once in the same way, with its own failure and
        /// result handlers.
        /// </summary>
        private void CreateMyRecordControllerIfNeeded()
        {
            if (slClient != null)
            {
                if (myRecordController == null)
                {
                    myRecordController = slClient.CreateScoresController();
                    myRecordController.RequestFailed += new EventHandler<RequestControllerEventArgs<IRequestController>>(myRecordController_RequestFailed);
                    myRecordController.ScoresLoaded += new EventHandler<RequestControllerEventArgs<IScoresController>>(myRecordController_ScoresLoaded);
                }
            }
        }

        /// <summary>
        /// Handles the one-entry lookup started by LoadMyRecord. The record counts only when the
        /// first entry belongs to the current session; an empty result or someone else's entry
        /// shows the "not yet part" tip instead. Either way the spinner is hidden and LoadData
        /// writes the page already held in Name and Score.
        /// </summary>
        private void myRecordController_ScoresLoaded(object sender, RequestControllerEventArgs<IScoresController> e)
        {

            if (myRecordController.Scores.Length > 0 && myRecordController.Scores[0].User.OwnsCurrentSession)
            {
                // Result is formatted as submitted for every Order, as in the page rows.
                myRecord.Text = Leaderboard.Current.FormatScore(selectedMode, myRecordController.Scores[0].Result).Elide(myRecord.Width, myRecord.Font);
                // The rank is shown as a plain number, passed through Elide with the rank label's
                // width.
                myRank.Text = myRecordController.Scores[0].Rank.ToString().Elide(myRank.Width, myRank.Font);

                ToggleLoadingBar(false);
                ShowMyRecord(true);
                LoadData();
            }
            else
            {
                ToggleLoadingBar(false);
                ShowNoRecord(true, true);
                LoadData();
            }
        }

        // event handler invoked when there is an error reported while interacting with the service
        private void myRecordController_RequestFailed(object sender, RequestControllerEventArgs<IRequestController> e)
        {
            // A failed lookup is shown as if the player had no record, and the page still loads.
            ShowNoRecord(true, true);
            ToggleLoadingBar(false);
            LoadData();
        }

        // event handler invoked when there is an error reported while interacting with the service
        private void scoresController_RequestFailed(object sender, RequestControllerEventArgs<IRequestController> e)
        {
            // A failed page request opens the no-network popup and sets dataClear, so gestures
            // stay off until its OK button or the back key closes it. The rows keep their previous
            // contents.
            ToggleLoadingBar(false);
            NoNetLayer.Visible = true;
            dataClear = true;
        }

        // event handler invoked when Scores are loaded
        private void scoresController_ScoresLoaded(object sender, RequestControllerEventArgs<IScoresController> e)
        {
            // Turns a loaded page into Name and Score entries. An empty result shows the no-one
            // tip. For online scopes, a page of fewer than 11 scores with no previous range is
            // dropped when it answers a record tap, and the rows stay as they were. Otherwise each
            // score becomes rank, three spaces, login, plus its formatted result, followed by the
            // record lookup.
            TipsLayer.Visible = false;
            LoadSprite.CurrentFrame = new Point(0, 0);
            Name.Clear();
            Score.Clear();
            if (scoresController.Scores.Length == 0)
            {
                
                ToggleLoadingBar(false);
                ShowNoRecord(true, false);
            }
            else
            {
                // A result that arrives while Local is selected lists nothing.
                if (selectedScope != "Local")
                {
                    if (scoresController.Scores.Length < 11 && this.findMyRecord == true && !scoresController.HasPreviousRange)
                    {
                        ToggleLoadingBar(false);
                        findMyRecord = false;
                        return;
                    }
                    else
                    {
                        findMyRecord = false;
                        // Rows are indexed i + 2, so nameLabels needs at least Scores.Length + 2
                        // rows. With ChangeRowNum(0) at a height of 800 there are 15 rows, enough
                        // for 11 scores plus 2.
                        for (int i = 0; i < scoresController.Scores.Length; i++)
                        {
                            Name.Add(string.Format("{0}   {1}", scoresController.Scores[i].Rank.ToString(), scoresController.Scores[i].User.Login));
                            Score.Add(Leaderboard.Current.FormatScore(selectedMode, scoresController.Scores[i].Result));

                            // The session's own row is chosen by login equality and gets
                            // font_20_Me; every other row is set back to font_20 because rows are
                            // reused across pages.
                            if (slClient.Session.User.Login.Equals(scoresController.Scores[i].User.Login))
                            {
                                nameLabels[i + 2].Font = font_20_Me;
                                scoreLabels[i + 2].Font = font_20_Me;
                            }
                            else
                            {
                                nameLabels[i + 2].Font = font_20;
                                scoreLabels[i + 2].Font = font_20;
                            }
                        }
                        // Trophies are hidden here; LoadData shows them again only when firstLoad
                        // is set.
                        for (int i = 0; i < trophies.Length; i++)
                        {
                            trophies[i].Visible = false;
                        }
                        // The record lookup comes next. LoadData runs from the lookup's handlers,
                        // or directly from LoadMyRecord when the record is already loaded.
                        LoadMyRecord();

                    }
                }
            }


        }
        private void LoadData()
        {
            // Online entries go to rows 2 and on, below the my-record block; the rows below a short
            // page are emptied. The paging buttons then show only when a range exists in that direction.
            for (int i = 0; i < Name.Count; i++)
            {
                // Entry i goes to row i + 2.
                nameLabels[i + 2].Text = Name[i].ToString();
                scoreLabels[i + 2].Text = Score[i].ToString();
            }
            // With 11 entries on 15 rows, rows 13 and 14 are blanked.
            for (int i = Name.Count + 2; i < nameLabels.Count; i++)
            {
                nameLabels[i].Text = string.Empty;
                scoreLabels[i].Text = string.Empty;
            }
            button_Next.Visible = true;
            button_Previous.Visible = true;
            // No previous range means the first page, so firstLoad is set again and trophies
            // return when paging back to the start.
            if (scoresController.HasPreviousRange == false)
            {
                this.firstLoad = true;
                button_Previous.Visible = false;
            }
            if (scoresController.HasNextRange == false)
            {
                button_Next.Visible = false;
            }
            // On the first page of an online scope, trophies move down 88 pixels past the record
            // block; in portrait, row 0's trophy goes from y 149 to 237. They show for as many of
            // the first three entries as exist. On later pages firstLoad stays false, so they stay
            // hidden.
            if (this.firstLoad)
            {
                for (int i = 0; i < trophies.Length; i++)
                {
                    if (selectedScope != "Local")
                    {
                        trophies[i].Position = trophyReferencePositions[i] + new Vector2(0, MY_SCORE_ROW_HEIGHT);
                    }
                    else
                    {
                        trophies[i].Position = trophyReferencePositions[i];
                    }
                    if (i < Name.Count)
                    {
                        trophies[i].Visible = true;
                    }
                }
                this.firstLoad = false;
            }
            
        }

        /// <summary>
        /// Titles the record block with the session login. On the first page after a refresh, it
        /// asks myRecordController for the session user with a count of 1, using the main
        /// controller's search list and mode, and LoadData runs from that request's handlers. Later
        /// pages reuse the record and call LoadData directly.
        /// </summary>
        private void LoadMyRecord()
        {
            
            this.myRecordTitle.Text = slClient.Session.User.Login;
            if (!this.myRecordLoaded)
            {
                this.myRecordLoaded = true;
                CreateMyRecordControllerIfNeeded();
                // The record is looked up in the same list and mode as the page on screen, so the
                // rank matches the scope shown.
                myRecordController.LoadScores(scoresController.SearchList, slClient.Session.User, 1, scoresController.Mode);
            }
            else
            {
                ToggleLoadingBar(false);
                LoadData();
            }
        }

        /// <summary>
        /// Only toggles the loading layer; Update reads that visibility to disable the paging
        /// buttons and show the spinner.
        /// </summary>
        private void ToggleLoadingBar(bool show)
        {
            if (show)
            {
                this.loadingLayer.Visible = true;
            }
            else
            {
                this.loadingLayer.Visible = false;
            }

            
        }
        /// <summary>
        /// Switches to History. DataClear empties the rows first, since ChangeRankNum appends them.
        /// ChangeRowNum(0) frees the footer space, giving 15 rows instead of 13 at a height of 800.
        /// The rows are then rebuilt and positioned before RefreshScoreList fills them, and the
        /// clear and profile buttons are hidden.
        /// </summary>
        private void buttonHistory_Released(object sender,TouchEventArgs e)
        {
            this.DataClear();

            if (width < height)
            {
                buttonLocal.Background = btn_Local;
                button24Hours.Background = btn_24hour;
                buttonHistory.Background = btn_History_on;
            }
            
            selectedScope = "History";
            buttonClear.Visible = false;
            buttonProfile.Visible = false;
            ChangeRowNum(0);
            ChangeRankNum();
            ChangeNameRankPosition();
            RefreshScoreList();
        }

        /// <summary>
        /// Same sequence as History, selecting the 24H scope and its texture.
        /// </summary>
        private void button24Hours_Released(object sender,TouchEventArgs e)
        {
            this.DataClear();
            if (width < height)
            {
                buttonLocal.Background = btn_Local;
                button24Hours.Background = btn_24hour_on;
                buttonHistory.Background = btn_History;
            }

            selectedScope = "24H";
            buttonClear.Visible = false;
            buttonProfile.Visible = false;
            ChangeRowNum(0);
            ChangeRankNum();
            ChangeNameRankPosition();
            RefreshScoreList();
        }

        /// <summary>
        /// Switches to Local without calling DataClear. It hides the paging buttons, clears Name
        /// and Score itself and sets firstLoad. On every call after the first, it also empties the
        /// rows, hides both record blocks, shows the footer and rebuilds the rows with the footer
        /// row reserved. On the first call, from LoadContent, only the refresh runs.
        /// </summary>
        private void buttonLocal_Released(object sender, TouchEventArgs e)
        {
            this.button_Next.Visible = false;
            this.button_Previous.Visible = false;
            TipsLayer.Visible = false;
            LoadSprite.CurrentFrame = new Point(0, 0);
            Name.Clear();
            Score.Clear();
            this.firstLoad = true;
            if (width < height)
            {
                buttonLocal.Background = btn_Local_on;
                button24Hours.Background = btn_24hour;
                buttonHistory.Background = btn_History;
            }


            selectedScope = "Local";
            buttonClear.Visible = true;
            buttonProfile.Visible = true;
            // firstCome is false on every call after the one LoadContent makes.
            if (firstCome == false)
            {
                for (int i = 0; i < nameLabels.Count; i++)
                {
                    nameLabels[i].Text=string.Empty;
                    scoreLabels[i].Text=string.Empty;
                }
                leaderBoardLayer.Clear();
                nameLabels.Clear();
                scoreLabels.Clear();
                lineLabels.Clear();
                ShowMyRecord(false);
                ShowNoRecord(false, false);
                footerLayer.Visible = true;
                ChangeRowNum(1);
                ChangeRankNum();
                ChangeNameRankPosition();
            }
            else
            {
                firstCome = false;
            }
            RefreshScoreList();
        }

        /// <summary>
        /// Create the labels for the score rows, trophies and my record block
        /// </summary>
        private void ChangeRankNum()
        {
            // Appends rowCountPerPage new rows to nameLabels, scoreLabels, lineLabels and
            // leaderBoardLayer, alternating bg_white and bg_white_1 by row parity. Callers empty
            // the lists first because rows are indexed from 0. It then creates new trophy and
            // record labels in place of the old fields and sets the avatar from the session user's
            // image or from TouXiang.
            for (int i = 0; i < rowCountPerPage; i++)
            {
                // Add sorted labels
                if (width < height)
                {
                    // The text colour's red channel is the value of H_PADDING, 42.
                    nameLabels.Add(new Label()
                    {
                        Color = new Color(H_PADDING, 37, 33),
                        Alignment = AlignmentType.TopLeft,
                        PaddingLeft = 24,
                        PaddingTop = 13,
                        Background = i % 2 == 0 ? bg_white : bg_white_1,
                        TileBackground = true,
                        Font = font_20
                    });
                    scoreLabels.Add(new Label()
                    {
                        Color = new Color(H_PADDING, 37, 33),
                        Alignment = AlignmentType.TopRight,
                        PaddingRight = 30,
                        PaddingTop = 13,
                        Background = i % 2 == 0 ? bg_white : bg_white_1,
                        TileBackground = true,
                        Font = font_20

                    });
                    lineLabels.Add(new Label()
                    {
                        Background = i % 2 == 0 ? bg_white_bian : bg_white_1bian,
                        TileBackground = true,
                        Width = width - 20,
                        Height = 1,
                        Opacity = 0.8f
                    });
                }
                else
                {
                    nameLabels.Add(new Label()
                    {
                        Color = new Color(H_PADDING, 37, 33),
                        Alignment = AlignmentType.TopLeft,
                        PaddingLeft = 40,
                        PaddingTop = PADDING,
                        Background = i % 2 == 0 ? bg_white : bg_white_1,
                        TileBackground = true,
                        Font = font_20
                    });
                    scoreLabels.Add(new Label()
                    {
                        Color = new Color(H_PADDING, 37, 33),
                        Alignment = AlignmentType.TopRight,
                        PaddingRight = 20,
                        PaddingTop = PADDING,
                        Background = i % 2 == 0 ? bg_white : bg_white_1,
                        TileBackground = true,
                        Font = font_20
                    });
                    // Landscape separator lines span from the left column to the right margin.
                    if (i < rowCountPerPage)
                    {
                        lineLabels.Add(new Label()
                        {
                            Background = i % 2 == 0 ? bg_white_bian : bg_white_1bian,
                            TileBackground = true,
                            Opacity = 0.8f,
                            Width = width - H_PADDING - left_region_width,
                            Height = 1
                        });
                    }
                }
                leaderBoardLayer.AddChild(lineLabels[i]);
                leaderBoardLayer.AddChild(nameLabels[i]);
                leaderBoardLayer.AddChild(scoreLabels[i]);

            }
            
            // A tiled bg_zhe5 strip, PADDING pixels high, along the bottom edge of the screen.
            buttonLayer.AddChild(new Label()
            {
                Background = bg_zhe5,
                Width = width,
                Height = PADDING,
                Position = new Vector2(0, height - PADDING),
                TileBackground = true
            });
            // In landscape a tiled bg_zhe1 label is also added at the top-left corner.
            if(width>height)
            {
                
                buttonLayer.AddChild(new Label()
                {
                    Background = bg_zhe1,
                    Position = Vector2.Zero,
                    TileBackground = true
                });
            }

            



            // init trophy labels
            trophies[0] = new Label()
            {
                Background = trophy3,
                Visible = false
            };
            // Trophies are added after the rows so they draw over them in the same layer.
            leaderBoardLayer.AddChild(trophies[0]);

            trophies[1] = new Label()
            {
                Background = trophy2,
                Visible = false
            };
            leaderBoardLayer.AddChild(trophies[1]);

            trophies[2] = new Label()
            {
                Background = trophy1,
                Visible = false
            };
            leaderBoardLayer.AddChild(trophies[2]);

            // init my record labels
            myRecordBackground = new Label()
            {
                Background = bg_my,
                TileBackground = true,
                Height = 92,
                Visible = false
            };
            MyRecordLayer.AddChild(myRecordBackground);
            myAvatar = new Label()
            {
                Background = bg_my,
                Width = MY_AVATAR_WIDTH,
                Height = MY_AVATAR_WIDTH,
                Visible = false
            };
            MyRecordLayer.AddChild(myAvatar);
            myRecordTitle = new Label()
            {
                Text = "",
                Color = new Color(H_PADDING, 37, 33),
                Font = font_24,
                Alignment = AlignmentType.Center,
                Height = ROW_HEIGHT,
                Visible = false
            };
            MyRecordLayer.AddChild(myRecordTitle);
            myRecord = new Label()
            {
                Text = "",
                Color = new Color(H_PADDING, 37, 33),
                Font = font_24,
                Alignment = AlignmentType.Center,
                Height = ROW_HEIGHT,
                Visible = false
            };
            MyRecordLayer.AddChild(myRecord);
            noRecordtips1 = new Label()
            {
                Text = "You're not yet part of this leaderboard.",
                Color = new Color(H_PADDING, 37, 33),
                Font = font_20,
                Alignment = AlignmentType.Left,
                TextShadowColor = new Color(255, 255, 255),
                TextShadowWidth = 1f,
                Visible = false
            };
            MyRecordLayer.AddChild(noRecordtips1);
            noRecordtips2 = new Label()
            {
                Text = "Submit a score!",
                Color = new Color(H_PADDING, 37, 33),
                Font = font_20,
                Alignment = AlignmentType.Left,
                TextShadowColor = new Color(255, 255, 255),
                TextShadowWidth = 1f,
                Visible = false
            };
            MyRecordLayer.AddChild(noRecordtips2);
            nooneRecordtips1 = new Label()
            {
                Text = "No one has submitted score here.",
                Color = new Color(H_PADDING, 37, 33),
                Font = font_20,
                Alignment = AlignmentType.Left,
                TextShadowColor = new Color(255, 255, 255),
                TextShadowWidth = 1f,
                Visible = false
            };
            MyRecordLayer.AddChild(nooneRecordtips1);
            nooneRecordtips2 = new Label()
            {
                Text = "Submit a score!",
                Color = new Color(H_PADDING, 37, 33),
                Font = font_20,
                Alignment = AlignmentType.Left,
                TextShadowColor = new Color(255, 255, 255),
                TextShadowWidth = 1f,
                Visible = false
            };
            MyRecordLayer.AddChild(nooneRecordtips2);
            myRank = new Label()
            {
                Text = "",
                Color = new Color(H_PADDING, 37, 33),
                Font = font_24,
                Alignment = AlignmentType.Center,
                Height = ROW_HEIGHT,
                Visible = false
            };
            MyRecordLayer.AddChild(myRank);

            // A user with a valid image has the avatar downloaded; until the download completes,
            // the avatar keeps the bg_my background set above.
            if (slClient.Session.User.HasValidImage)
            {
                DownloadAvatar(slClient.Session.User.ImageURL);
                
            }
            else
            {
                myAvatar.Background = TouXiang;
                myAvatar.Width = MY_AVATAR_WIDTH;
                myAvatar.Height = MY_AVATAR_WIDTH;
                myAvatar.TileBackground = true;
            }
            

        }
        /// <summary>
        /// Calculate the number of rows, both horizontal and vertical screens to calculate
        /// </summary>
        private void ChangeRowNum(int Parameter)
        {
            // Parameter is 1 to reserve room for the footer, as in Local, and 0 otherwise. In
            // portrait at a height of 800: (800 - 8 - 50 - 72 - 80) / 44 = 590 / 44 = 13 rows, or
            // 670 / 44 = 15 without the footer. In landscape at a height of 480: (480 - 20 - 72 -
            // 80) / 44 = 7, or 388 / 44 = 8. Integer division drops the remainder.
            if (width > height)
            {
               rowCountPerPage = (height- PADDING*2 - HEADER_BUTTON_HEIGHT-Parameter*FOOTER_HEIGHT)/ROW_HEIGHT;
            }
            else
            {
                rowCountPerPage = (height - V_TOP_PADDING - MODE_BUTTON_HEIGHT - HEADER_BUTTON_HEIGHT - Parameter * FOOTER_HEIGHT) / ROW_HEIGHT;
            }

        }

        /// <summary>
        /// Lays out every row, the trophies, the record block, the tips and the footer for the
        /// current orientation, and records the trophy reference positions. It expects
        /// rowCountPerPage rows in each list and an existing footerBackground.
        /// </summary>
        private void ChangeNameRankPosition()
        {
            
            if (width < height)
            {
                for (int i = 0; i < rowCountPerPage; i++)
                {
                    scoreLabels[i].Height = ROW_HEIGHT;
                    nameLabels[i].Height = ROW_HEIGHT;
                    nameLabels[i].Width = (int)(NAME_WIDTH * (width - 20));
                    if (i != 0)
                    {
                        // Rows are 45 pixels apart: row 2 starts at 130 + 88 + 2 = 220, and row 0
                        // starts one pixel higher, at 129. At a width of 480, the name column is
                        // (int)(0.66 × 460) = 303 wide, and the score column takes the remaining
                        // 157 from x 313.
                        nameLabels[i].Position = new Vector2(10, 130 + i * ROW_HEIGHT + i);
                    }
                    else
                    {
                        nameLabels[i].Position = new Vector2(10, 129);
                    }

                    scoreLabels[i].Width = width - 20 - nameLabels[i].Width;
                    scoreLabels[i].Position = nameLabels[i].Position + new Vector2(nameLabels[i].Width, 0);
                    // Every index in this loop is at most rowCountPerPage - 1, so each line is
                    // placed 44 pixels below its row's top.
                    if (i <= (rowCountPerPage - 1))
                    {
                        lineLabels[i].Position = nameLabels[i].Position + new Vector2(0, 44);
                    }
                    else
                    {
                        lineLabels[i].Visible = false;
                    }
                }

                for (int i = 0; i < trophies.Length; i++)
                {
                    // Trophies sit at the start of the score column, about 20 pixels into each of
                    // the first three rows, at y 149, 194 and 239.
                    trophies[i].Position = new Vector2(PADDING + (int)(NAME_WIDTH * (width - 20)), 130 + i * ROW_HEIGHT + 21 + i - 2);
                    trophyReferencePositions[i] = trophies[i].Position;
                }
                // The record background, at y 127 and 92 pixels high, covers rows 0 and 1, the
                // rows that online entries skip.
                myRecordBackground.Width = width - 20;
                myRecordBackground.Position = new Vector2(10, 127);
                myAvatar.Position = new Vector2(29, 147);
                myRecordTitle.Width = (int)(SCORE_WIDTH * (width - 30));
                myRecordTitle.Position = new Vector2(101, 135);
                myRecord.Width = (int)(SCORE_WIDTH * (width - 20));
                myRecord.Position = new Vector2(318, 153);
                noRecordtips1.Position = new Vector2(106, 144);
                noRecordtips2.Position = new Vector2(106, 179);
                nooneRecordtips1.Position = new Vector2(45, 144);
                nooneRecordtips2.Position = new Vector2(45, 179);
                myRank.Width = (int)(SCORE_WIDTH * (width - 20));
                myRank.Position = new Vector2(101, 171);
                // The footer spans the row column plus one pixel and sits on the bottom
                // FOOTER_HEIGHT pixels of the screen.
                footerBackground.Width = width - 20+1;
                footerBackground.Position = new Vector2(10, height - FOOTER_HEIGHT);



            }
            else
            {


                // Landscape rows start at y 82, 45 pixels apart, in the right column beginning at
                // left_region_width.
                for (int i = 0; i < rowCountPerPage; i++)
                {
                    nameLabels[i].Height = ROW_HEIGHT;
                    scoreLabels[i].Height = ROW_HEIGHT;
                    nameLabels[i].Width = (int)(NAME_WIDTH * right_region_width);
                    nameLabels[i].Position = new Vector2(left_region_width, 82 + i * 45);

                    scoreLabels[i].Width = right_region_width - nameLabels[i].Width;
                    scoreLabels[i].Position = nameLabels[i].Position + new Vector2(nameLabels[i].Width, 0);
                    if (i <= (rowCountPerPage - 1))
                    {
                        lineLabels[i].Position = nameLabels[i].Position + new Vector2(0, nameLabels[i].Height);
                    }
                    else
                    {
                        lineLabels[i].Visible = false;
                    }
                }
                for (int i = 0; i < trophies.Length; i++)
                {
                    // Landscape trophies sit at 76 percent of the right column's width, 19 pixels
                    // into each row.
                    trophies[i].Position = new Vector2(left_region_width + (int)(0.76f * right_region_width), 82 + i * 45 + 19);
                    trophyReferencePositions[i] = trophies[i].Position;
                }
                myRecordBackground.Width = right_region_width;
                myRecordBackground.Position = new Vector2(left_region_width, 82);
                myAvatar.Position = new Vector2(left_region_width + 19, 101);
                myRecordTitle.Width = (int)(SCORE_WIDTH * right_region_width);
                myRecordTitle.Position = new Vector2(left_region_width + MY_SCORE_ROW_HEIGHT, 90);
                myRecord.Width = (int)(SCORE_WIDTH * right_region_width);
                myRecord.Position = new Vector2(left_region_width + MY_SCORE_ROW_HEIGHT, 117);
                noRecordtips1.Position = new Vector2(left_region_width + MY_SCORE_ROW_HEIGHT, 99);
                noRecordtips2.Position = new Vector2(left_region_width + MY_SCORE_ROW_HEIGHT, 134);
                myRank.Width = (int)(SCORE_WIDTH * right_region_width);
                // The landscape rank label is right-aligned against the PADDING margin.
                myRank.Position = new Vector2(width - PADDING - (int)(SCORE_WIDTH * right_region_width), 99);
                footerBackground.Width = right_region_width;
                footerBackground.Position = new Vector2(left_region_width, height - PADDING-H_FOOTER_HEIGHT);

            }
        }



        /// <summary>
        /// Resets the display for a new scope or mode. It empties the row texts, the row lists and
        /// leaderBoardLayer, clears Name and Score, hides the paging buttons and both record
        /// blocks, and sets firstLoad and hasShowedNoRecord back. ChangeRankNum must follow before
        /// any row is indexed again.
        /// </summary>
        private void DataClear()
        {
            TipsLayer.Visible = false;
            hasShowedNoRecord = false;
            LoadSprite.CurrentFrame = new Point(0, 0);
            for (int i = 0; i < nameLabels.Count; i++)
            {
                nameLabels[i].Text = string.Empty;
                scoreLabels[i].Text = string.Empty;
            }
            nameLabels.Clear();
            scoreLabels.Clear();
            lineLabels.Clear();
            leaderBoardLayer.Clear();
            Name.Clear();
            Score.Clear();
            button_Next.Visible = false;
            button_Previous.Visible = false;
            ShowMyRecord(false);
            // hasShowedNoRecord was cleared first, so ShowMyRecord(false) above took effect before
            // the tips are hidden here.
            ShowNoRecord(false, true);
            this.firstLoad = true;
        }

        /// <summary>
        /// Selects the released mode. It rebuilds the rows with or without the footer row according
        /// to the scope, then, when there are several modes, highlights the button that raised the
        /// event, dims the rest and refreshes.
        /// </summary>
        private void modeButton_Released(object sender, TouchEventArgs e)
        {
            this.DataClear();

            // Local keeps the footer row reserved, as in buttonLocal_Released; online scopes use
            // the full height.
            if (selectedScope != "Local")
            {
                ChangeRowNum(0);
            }
            else
            {
                ChangeRowNum(1);
            }
            ChangeRankNum();
            ChangeNameRankPosition();

            if (game.GameModes.Length > 1)
            {
                for (int i = 0; i < modeButtons.Count; i++)
                {
                    // The sender is compared by reference with each button to find the selected
                    // mode's index.
                    if (modeButtons[i] == sender)
                    {
                        modeButtons[i].Color = Color.White;
                        modeButtons[i].TextShadowColor = new Color(90, 90, 90);
                        modeButton_Pressed_Left[i].Visible = true;
                        modeButton_Pressed_Middle[i].Visible = true;
                        modeButton_Pressed_Right[i].Visible = true;
                        selectedMode = game.GameModes[i];
                    }
                    else
                    {
                        modeButtons[i].Color = new Color(108, 108, 108);
                        modeButtons[i].TextShadowColor = new Color(255, 255, 255);
                        modeButton_Pressed_Left[i].Visible = false;
                        modeButton_Pressed_Middle[i].Visible = false;
                        modeButton_Pressed_Right[i].Visible = false;
                    }
                }
            }
            RefreshScoreList();
        }


        /// <summary>
        /// Shows the pressed texture; the release handler puts the plain one back.
        /// </summary>
        private void button_Previous_Pressed(object sender, TouchEventArgs e)
        {
            button_Previous.Background = btn_get_on;
        }
        /// <summary>
        /// Restores the plain texture and, unless TipsLayer is visible or a request is running,
        /// shows the spinner and loads the previous range. HandleInput also calls this with an
        /// empty TouchEventArgs, bypassing the button's Enabled state, so the IsProcessing check is
        /// what stops overlapping requests.
        /// </summary>
        private void button_Previous_Released(object sender, TouchEventArgs e)
        {
            button_Previous.Background = btn_get;
            if (TipsLayer.Visible == false)
            {
                CreateScoresControllerIfNeeded();
                if (scoresController.IsProcessing) { return; }
                if (scoresController.HasPreviousRange)
                {
                   
                    ToggleLoadingBar(true);
                    // An exception from LoadPreviousRange is caught; the handler then hides
                    // TipsLayer and resets the spinner frame.
                    try
                    {
                        scoresController.LoadPreviousRange();
                    }
                    catch
                    {
                        TipsLayer.Visible = false;
                        LoadSprite.CurrentFrame = new Point(0, 0);

                    }
                }
            }
            
        }

        private void button_Next_Pressed(object sender, TouchEventArgs e)
        {
            button_Next.Background = btn_next_on;
        }
        /// <summary>
        /// Mirror of button_Previous_Released for the next range, also called from drag gestures.
        /// </summary>
        private void button_Next_Released(object sender, TouchEventArgs e)
        {
            button_Next.Background = btn_next;

            if (TipsLayer.Visible == false)
            {

                CreateScoresControllerIfNeeded();
            // While a request is running, the release only restores the texture.
            if (scoresController.IsProcessing) { return; }
            if (scoresController.HasNextRange)
            {
                ToggleLoadingBar(true);
                try
                {
                    scoresController.LoadNextRange();
                }
                catch
                {
                    TipsLayer.Visible = false;
                    LoadSprite.CurrentFrame = new Point(0, 0);
                }
            }
            }
        }

        /// <summary>
        /// Opens the clear confirmation. Nothing is removed until OK is released.
        /// </summary>
        private void buttonClear_Released(object sender, TouchEventArgs e)
        {
            buttonClear.Background = btn_clear;
            // dataClear blocks gestures while the confirmation is open; OK, Cancel and the back
            // key reset it.
            dataClear = true;
            confirmLayer.Visible = true;
        }

        private void buttonClear_Pressed(object sender, TouchEventArgs e)
        {
            buttonClear.Background = btn_clear_on;
        }
        /// <summary>
        /// Restores the plain texture and opens ProfileScreen with Popup, passing 1000.
        /// </summary>
        private void buttonProfile_Released(object sender, TouchEventArgs e)
        {
            buttonProfile.Background = btn_profile;
            

            Popup(new ProfileScreen(),1000);
        }

        private void buttonProfile_Pressed(object sender, TouchEventArgs e)
        {
            buttonProfile.Background = btn_profile_on;
        }
        /// <summary>
        /// Closes the confirmation without clearing anything and lets gestures through again.
        /// </summary>
        private void buttonCancel_Released(object sender, TouchEventArgs e)
        {
            buttonCancel.Background = btn_cancel;
            confirmLayer.Visible = false;
            dataClear = false;
        }

        private void buttonCancel_Pressed(object sender, TouchEventArgs e)
        {
            buttonCancel.Background = btn_cancel_on;
        }
        /// <summary>
        /// Dismisses the no-network popup and lets gestures through again; the rows are not
        /// reloaded.
        /// </summary>
        private void NoNetButton_Released(object sender, TouchEventArgs e)
        {
            NoNetButton.Background = btn_ok;
            NoNetLayer.Visible = false;
            dataClear = false;
        }
        private void NoNetButton_Pressed(object sender, TouchEventArgs e)
        {
            NoNetButton.Background = btn_ok_on;
        }
        /// <summary>
        /// Empties the row lists, closes the confirmation and lets gestures through again. It then
        /// removes the local entries for the selected mode through Leaderboard.Current.Clear and
        /// calls RefreshScoreList to read the local list again.
        /// </summary>
        private void buttonOk_Released(object sender, TouchEventArgs e)
        {
            for (int i = 0; i < nameLabels.Count; i++)
            {
                nameLabels[i].Text = string.Empty;
                scoreLabels[i].Text = string.Empty;
            }
            nameLabels.Clear();
            scoreLabels.Clear();
            lineLabels.Clear();
            buttonOk.Background = btn_ok;
            confirmLayer.Visible = false;
            dataClear = false;
            // Clear is called with the selected mode only, so other modes' local scores are left
            // in place.
            Leaderboard.Current.Clear(this.selectedMode);
            RefreshScoreList();
        }

        private void buttonOk_Pressed(object sender, TouchEventArgs e)
        {
            

            buttonOk.Background = btn_ok_on;
        }
       
     
        /// <summary>
        /// BackKeyPressed
        /// </summary>
        private void BaseHighscoreScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            // The back key first closes whichever popup is open and cancels leaving the screen.
            // Only when no popup is open does it restore the banner rectangle saved in LoadContent
            // and let navigation go ahead.
            if (confirmLayer.Visible == true)
            {
                confirmLayer.Visible = false;
                dataClear = false;
                e.Cancel = true;
                return;
            }
            if (NoNetLayer.Visible == true)
            {
                NoNetLayer.Visible = false;
                dataClear = false;
                e.Cancel = true;
                return;
            }
            // Puts the banner back where it was before this screen moved it to the bottom centre.
            if (game.BannerAd != null)
            {
                game.BannerAd.DisplayRectangle = this.lastAdDisplayRectangle;
            }

        }
        #endregion
    }
}
