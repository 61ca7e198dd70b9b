/*
 * Lets the player view and change their Scoreloop login name and profile picture. LoadContent
 * loads the textures, lays out the controls for portrait or landscape, and wires the user
 * controller, photo chooser and camera events; when the session has no login yet, it loads scores
 * first so that ScoresLoaded can fill in the name and avatar. A chosen or captured photo is kept
 * as a stream and the "UseNewPic" flag is set, and the next Draw turns that stream into a rotated
 * 146x146 texture stored in headImage. Submitting goes through SubmitInformation, whose server
 * results arrive in UserUpdated or RequestFailed; these clear the shared "Loading" flag and pop up
 * tips.
 */
namespace MelraRel.WP7.GameFramework.UI
{
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using ExifLib;
    using Microsoft.Phone.Tasks;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MelraRel.WP7.GameFramework.UI.Control;
    using MelraRel.WP7.GameFramework.XNA;
    using System.Windows.Media.Imaging;
    using Scoreloop.CoreSocial.API;
    using Scoreloop.CoreSocial.API.Model;
    using System;
    
    /// <summary>
    /// A screen that displays the game's ProfileScreen.
    /// </summary>
    public class ProfileScreen : GameScreen
    {
        #region Private Fields
        
        /// <summary>
        /// LoadContent needs Context to be an AEGame, because every later use of game dereferences
        /// it.
        /// </summary>
        private AEGame game;
        private EmbeddedContentManager embeddedContent;

        private Button headImageBackGroundBtn;
        private Button submitBtn;
        private Button cameraBtn;

        private Label headImageBtn;
        /// <summary>
        /// Holds the banner ad's rectangle as it was before LoadContent moved the ad for this
        /// screen.
        /// </summary>
        private Rectangle lastAdDisplayRectangle;

        /// <summary>
        /// Set by the photo chooser and camera handlers; Draw consumes it once, then disposes it
        /// and sets it to null, so a non-null value means a new picture is waiting to be converted.
        /// </summary>
        System.IO.Stream chooseImageStream;
        private BitmapImage chooseImage = new BitmapImage();

        private Layer BackGroundLayer1 = new Layer { ZIndex = 1 };
        private Layer BackGroundLayer2 = new Layer { ZIndex = 2 };
        private Layer ShowLayer = new Layer { ZIndex = 3 };
        private Layer headImageLayer = new Layer { ZIndex = 4 };
        private Layer loadingLayer = new Layer { ZIndex = 6 };
        private Layer buttonLayer = new Layer { ZIndex = 5 };

        private PhotoChooserTask photoChooserTask = new PhotoChooserTask();
        private CameraCaptureTask cameraCaptureTask = new CameraCaptureTask();
        private Label background;

        private Texture2D ProfileBackGround;
        private Texture2D Bg;
        private Texture2D Button_Camra;
        private Texture2D Button_Camra_On;
        private Texture2D Button_Save;
        private Texture2D Button_Save_On;
        private Texture2D PicBackGround;

        /// <summary>
        /// Texture sent by UpdateProfileImage; it is replaced by Draw's rotated render target or by
        /// a downloaded avatar.
        /// </summary>
        private Texture2D headImage;
        private IScoresController scoresController;

        private ScoreloopClient slClient;
        private SpriteFont highScorefont;
        private InputBox input_name;
        /// <summary>
        /// True once the picture path of SubmitInformation runs; when it is false and no rename is
        /// pending, the "Tips_Modified" tip is shown instead of waiting for a server reply.
        /// </summary>
        private bool newPic;
        /// <summary>
        /// True means the image upload was already started by SubmitInformation, so the next
        /// UserUpdated reports success instead of starting the upload.
        /// </summary>
        private bool hasUpdata;

        /// <summary>
        /// Rotation in radians taken from the camera photo's EXIF orientation; Draw applies it once
        /// and then resets it to 0.
        /// </summary>
        private float Roation;
        private IUserController userController;
        #endregion

        /// <summary>
        /// Overrides the default load content.
        /// </summary>
        protected override void LoadContent()
        {
            game = Context as AEGame;
            embeddedContent = game.EmbeddedContent;
            slClient = game.ScoreloopClient;
            
            // Centres the ad horizontally and aligns it to the bottom edge; for example, a
            // 480-pixel-wide screen with a 480x80 ad on an 800-pixel-high screen gives x 0 and y
            // 720.
            if (game.BannerAd != null)
            {
                lastAdDisplayRectangle = game.BannerAd.DisplayRectangle;
                game.BannerAd.DisplayRectangle = new Rectangle(
                    (this.width - lastAdDisplayRectangle.Width) / 2,
                    height - lastAdDisplayRectangle.Height,
                    lastAdDisplayRectangle.Width,
                    lastAdDisplayRectangle.Height);
            }

            // Events are subscribed on every LoadContent call; UserUpdated and RequestFailed
            // handle the replies to both name and image updates.
            userController = game.ScoreloopClient.CreateUserController();
            userController.RequestFailed += this.RequestFailed;
            userController.UserUpdated += this.UserUpdated;
            photoChooserTask.Completed += this.photoChooserTask_Completed;
            cameraCaptureTask.Completed += this.cameraCaptureTask_Completed;

            // load images
            if (width <= height)
            {
                // Bg is loaded only when width does not exceed height, so in landscape the
                // full-screen background label is given a null texture.
                Bg = embeddedContent.LoadTexture2D("bg_black_1", true);
            }
            ProfileBackGround = embeddedContent.LoadTexture2D("bg_profile_middle", true);
            Button_Camra = embeddedContent.LoadTexture2D("btn_camra_pro", true);
            Button_Camra_On = embeddedContent.LoadTexture2D("btn_camra_on_pro", true);
            Button_Save = embeddedContent.LoadTexture2D("btn_save", true);
            Button_Save_On = embeddedContent.LoadTexture2D("btn_save_on", true);
            PicBackGround = embeddedContent.LoadTexture2D("bg_pic", true);

            // Load the font used by the name input box
            highScorefont = embeddedContent.Load<SpriteFont>("highscore");


            // Set the default state 
            StateManager.Current.SetState<bool>("UseNewName", false);
            // Both choice flags are reset whenever the screen loads, so a choice made on an
            // earlier visit is not submitted again.
            StateManager.Current.SetState<bool>("UseNewPic", false);
            StateManager.Current.SetState<bool>("Loading", false);

            this.BackKeyPressed += this.ProfileScreen_BackKeyPressed;
            this.AddLayer(BackGroundLayer1);
            this.AddLayer(BackGroundLayer2);
            this.AddLayer(ShowLayer);
            this.AddLayer(loadingLayer);
            this.AddLayer(buttonLayer);
            this.AddLayer(headImageLayer);

            background = new Label()
            {
                Background = Bg,
                ZIndex = 20,
                Width = width,
                Height = height,
                TileBackground = true,
                Position = new Vector2(0, 0)
            };
            BackGroundLayer1.AddChild(background);

            Label label = new Label();
            label.Background = ProfileBackGround;
            if (width < height)
            {
                label.Position = new Vector2(32, 170);
            }
            else
            {
                label.Position = new Vector2(196, 6);
            }

            BackGroundLayer2.AddChild(label);

            input_name = new InputBox();
            // Accepts only ASCII letters, digits, whitespace and the characters _ - @ # $ % & . *,
            // with at most 15 characters as set next.
            input_name.TextFilter = "^[a-z0-9A-Z\\s_\\-\\@\\#\\$\\%\\&\\.\\*]+$";
            input_name.MaxLength = 15;
            input_name.Font = highScorefont;
            input_name.Color = new Color(78, 76, 66);
            input_name.Width = 370;
            input_name.Height = 40;
            input_name.PaddingLeft = 10;
            if (width > height)
            {
                input_name.Position = new Vector2(196 + 30, 295);
            }
            else
            {
                input_name.Position = new Vector2(120 - 24, 460);
            }
            // An empty login means the session user is not filled in yet, so a score request is
            // sent and a loading tip is shown; the name and avatar are then set in
            // scoresController_ScoresLoaded or reset in scoresController_RequestFailed.
            if (string.IsNullOrEmpty(game.ScoreloopClient.Session.User.Login))
            {
                input_name.Text = "Name";
                
                // Create scores controller if necessary
                StateManager.Current.SetState<bool>("Loading", true);
                // Must run before LoadScores, because it creates scoresController when it is still
                // null.
                this.CreateScoresControllerIfNeeded();

                // Get the local leaderboard
                this.scoresController.LoadScores(
                this.scoresController.Last24hTimeSearchList,
                    new Scoreloop.CoreSocial.API.Range(
                        0,
                        11),
                        1);
                this.Popup(new TipsScreen(this, "Icon_Loading", false),
                    1001);
            }
            else
            {
                input_name.Text = game.ScoreloopClient.Session.User.Login;
            }

            input_name.TextChanged += this.input_name_TextChanged;
            ShowLayer.AddChild(input_name);

            // The frame button and the avatar label share one Name, and the label is placed one or
            // two pixels inside the frame; in landscape the frame is at (324, 102) and the avatar
            // at (325, 103).
            headImageBackGroundBtn = new Button();
            headImageBackGroundBtn.Name = "headImageBackGround_button";
            headImageBackGroundBtn.Background = PicBackGround;
            if (width > height)
            {
                headImageBackGroundBtn.Position = new Vector2(152 * 2 + 20, 102);
            }
            else
            {
                headImageBackGroundBtn.Position = new Vector2(170, 270);
            }
            ShowLayer.AddChild(headImageBackGroundBtn);

            cameraBtn = new Button();
            cameraBtn.Name = "camare_button";
            cameraBtn.Background = Button_Camra;

            if (width > height)
            {
                cameraBtn.Position = new Vector2(438, 214);
            }
            else
            {
                cameraBtn.Position = new Vector2(267, 365);
            }
            cameraBtn.Pressed += this.cameraBtn_Pressed;
            cameraBtn.Released += this.cameraBtn_Released;
            buttonLayer.AddChild(cameraBtn);

            submitBtn = new Button();
            submitBtn.Name = "submit_button";
            submitBtn.Background = Button_Save;
            if (width > height)
            {
                submitBtn.Position = new Vector2(152 * 2 + 20, 372);
            }
            else
            {
                submitBtn.Position = new Vector2(164, 533);

            }
            submitBtn.Pressed += this.submitBtn_Pressed;
            submitBtn.Released += this.submitBtn_Released;
            buttonLayer.AddChild(submitBtn);

            headImageBtn = new Label();
            headImageBtn.Name = "headImageBackGround_button";
            // When the user already has an online picture, its download starts at once and
            // webClient_OpenReadCompleted shows it.
            if (!string.IsNullOrEmpty(game.ScoreloopClient.Session.User.ImageURL))
            {
                // get the player's online portrait and use it.
                DownloadAvatar(game.ScoreloopClient.Session.User.ImageURL);
            }
            if (width > height)
            {
                headImageBtn.Position = new Vector2(152 * 2 + 21, 103);
            }
            else
            {
                headImageBtn.Position = new Vector2(172, 272);
            }
            headImageLayer.AddChild(headImageBtn);

            base.LoadContent();
        }

        /// <summary>
        /// Creates the scores controller at most once, and only when a Scoreloop client exists;
        /// otherwise scoresController stays null.
        /// </summary>
        private void CreateScoresControllerIfNeeded()
        {
            if (this.slClient != null && this.scoresController == null)
            {
                this.scoresController = this.slClient.CreateScoresController();
                this.scoresController.RequestFailed += this.scoresController_RequestFailed;
                this.scoresController.ScoresLoaded += this.scoresController_ScoresLoaded;
            }
        }


        /// <summary>
        /// Clears the loading flag, shows the failure tip and puts the placeholder text back in the
        /// name box.
        /// </summary>
        private void scoresController_RequestFailed(object sender, RequestControllerEventArgs<IRequestController> e)
        {
            StateManager.Current.SetState<bool>("Loading", false);
            this.Popup(new TipsScreen(this, "Tips_Bg_Fail", false), 1001);
            input_name.Text = "Name";
        }

        /// <summary>
        /// The loaded scores are not read here; the reply only serves to have the session user
        /// filled in before the name and avatar are copied from it.
        /// </summary>
        private void scoresController_ScoresLoaded(object sender, RequestControllerEventArgs<IScoresController> e)
        {
            // Stop showing the loading bar
            StateManager.Current.SetState<bool>("Loading", false);

            input_name.Text = game.ScoreloopClient.Session.User.Login;
            // get the player's online portrait and use it.
            if (!string.IsNullOrEmpty(game.ScoreloopClient.Session.User.ImageURL))
            {
                DownloadAvatar(game.ScoreloopClient.Session.User.ImageURL);
            }
        }

        private void ProfileScreen_BackKeyPressed(object sender, CancelEventArgs e)
        {
            ExitScreen();
        }

        
        /// <summary>
        /// Only the camera and chooser completion handlers set the normal camera texture back.
        /// </summary>
        private void cameraBtn_Pressed(object sender, System.EventArgs e)
        {
            cameraBtn.Background = Button_Camra_On;
        }

        void input_name_TextChanged(object sender, TextChangeEventArgs e)
        {
        }

        private void cameraBtn_Released(object sender, System.EventArgs e)
        {
            // Opens the picture-source tip; TaskStart is the method here that reads the "Task"
            // state and shows the photo chooser or the camera.
            Popup(new TipsScreen(this, "Tips_Bg_Choose", true),1001);
        }
        private void submitBtn_Pressed(object sender, System.EventArgs e)
        {
            submitBtn.Background = Button_Save_On;
        }
        /// <summary>
        /// A name different from the current login opens a MessageBoxScreen; an unchanged name
        /// submits straight away.
        /// </summary>
        private void submitBtn_Released(object sender, System.EventArgs e)
        {
            submitBtn.Background = Button_Save;
            if (!input_name.Text.Equals(game.ScoreloopClient.Session.User.Login))
            {
                Popup(new MessageBoxScreen(this), 1001);
            }
            else
            {
                SubmitInformation(false);
            }
        }
        /// <summary>
        /// A rename has priority: when "UseNewName" is set only the name is sent, and UserUpdated
        /// then uploads the picture if "UseNewPic" is also set. For example, with both flags set,
        /// the name update succeeds, UserUpdated sees "UseNewPic" with hasUpdata false, starts the
        /// upload and clears "UseNewPic", and the second UserUpdated takes its else branch and
        /// shows success.
        /// </summary>
        public void SubmitInformation(bool fromMessScreen)
        {
            
            try
            {
            if (StateManager.Current.GetState<bool>("UseNewName"))
            {
                this.ToggleLoadingBar();
                this.userController.Update(input_name.Text, string.Empty);
            }
            else if (StateManager.Current.GetState<bool>("UseNewPic"))
            {
                this.newPic = true;
                this.ToggleLoadingBar();
                // check the internet connection.
                try
                {
                    this.hasUpdata = true;
                    // Sends headImage as it stands at this moment, so a picture chosen but not yet
                    // drawn once has not yet been converted into it.
                    this.userController.UpdateProfileImage(this.headImage);
                }
                catch (WebException)
                {
                    this.Popup(new TipsScreen(this, "Tips_Bg_Fail", false),1001);
                }
            }
            else
            {
                this.newPic = false;
            }

            // if user cancel the modification, then redisplay the previous name.
            if (!StateManager.Current.GetState<bool>("UseNewName"))
            {
                if (!string.IsNullOrEmpty(game.ScoreloopClient.Session.User.Login))
                {
                    input_name.Text = game.ScoreloopClient.Session.User.Login;
                }
                else
                {
                    input_name.Text = "Name";
                }
            }
            
            // Neither a rename nor a picture: no request is sent, so the tip is shown at once.
            if (!StateManager.Current.GetState<bool>("UseNewName") && !this.newPic)
            {
                this.Popup(new TipsScreen(this, "Tips_Modified", false),1001);
            }
            }
            catch (Exception)
            {
                // Any exception from the block above clears the loading flag so the loading state
                // does not stay on.
                StateManager.Current.SetState<bool>("Loading", false);
                this.Popup(new TipsScreen(this, "Tips_Bg_Fail", false),1001);
            }
        }
        /// <summary>
        /// Handles the reply to both Update and UpdateProfileImage, telling them apart through the
        /// "UseNewPic" flag and hasUpdata.
        /// </summary>
        private void UserUpdated(object sender, RequestControllerEventArgs<IUserController> e)
        {
            if (StateManager.Current.GetState<bool>("UseNewPic"))
            {
                this.newPic = true;
                this.ToggleLoadingBar();
                
                // start to upload the user's profile image.
                try
                {
                    // Cleared before the upload starts, so the upload's own reply takes the
                    // success branch below.
                    StateManager.Current.SetState<bool>("UseNewPic", false);
                    if (!this.hasUpdata)
                    {
                        this.hasUpdata = false;
                        this.userController.UpdateProfileImage(this.headImage);
                    }
                    else
                    {
                        this.hasUpdata = false;
                        StateManager.Current.SetState<bool>("Loading", false);
                        this.Popup(new TipsScreen(this, "Tips_Bg_Succefull", false),1001);
                    }
                }
                catch (WebException)
                {
                    this.Popup(new TipsScreen(this, "Tips_Bg_Fail", false),1001);
                }
            }
            else
            {
                StateManager.Current.SetState<bool>("Loading", false);
                this.Popup(new TipsScreen(this, "Tips_Bg_Succefull", false),1001);
            }
        }
        /// <summary>
        /// A connection failure shows the failure tip; a duplicate login or invalid letters put
        /// back the previous name and clear "UseNewName". Any other error detail only clears the
        /// loading flag, and "UseNewPic" stays set either way.
        /// </summary>
        private void RequestFailed(object sender, RequestControllerEventArgs<IRequestController> e)
        {
            StateManager.Current.SetState<bool>("Loading", false);
            switch (e.Error.ErrorDetail)
            {
                case ErrorDetail.RequestFailedConnection:
                    this.Popup(new TipsScreen(this, "Tips_Bg_Fail", false), 1001);
                    break;
                case ErrorDetail.UserLoginDuplicate:
                    if (!string.IsNullOrEmpty(game.ScoreloopClient.Session.User.Login))
                    {
                        input_name.Text = game.ScoreloopClient.Session.User.Login;
                    }
                    else
                    {
                        input_name.Text = "Name";
                    }
                    StateManager.Current.SetState<bool>("UseNewName", false);
                    this.Popup(new TipsScreen(this, "Tips_Bg_AlreadyUsed", false),1001);
                    break;
                case ErrorDetail.UserLoginInvalidLetters:
                    if (!string.IsNullOrEmpty(game.ScoreloopClient.Session.User.Login))
                    {
                        input_name.Text = game.ScoreloopClient.Session.User.Login;
                    }
                    else
                    {
                        input_name.Text = "Name";
                    }
                    StateManager.Current.SetState<bool>("UseNewName", false);
                    this.Popup(new TipsScreen(this, "Tips_Bg_NotAllowed", false),1001);
                    break;
            }
        }
        /// <summary>
        /// Always sets "Loading" to true; only the result handlers and the catch blocks set it back
        /// to false.
        /// </summary>
        private void ToggleLoadingBar()
        {
            StateManager.Current.SetState<bool>("Loading", true);
            this.Popup(new TipsScreen(this, "Icon_Loading", false),1001);
        }

        /// <summary>
        /// The chosen photo is stored without reading EXIF data, so Roation keeps its current
        /// value, which is 0 after any earlier Draw.
        /// </summary>
        private void photoChooserTask_Completed(object sender, PhotoResult e)
        {
            cameraBtn.Background = Button_Camra;
            if (e.TaskResult == TaskResult.OK)
            {
                this.chooseImageStream = e.ChosenPhoto;
                StateManager.Current.SetState<bool>("UseNewPic", true);
            }
        }

        private void cameraCaptureTask_Completed(object sender, PhotoResult e)
        {
            cameraBtn.Background = Button_Camra;
            if (e.TaskResult == TaskResult.OK)
            {
                // Rewound before the EXIF reader reads from it.
                e.ChosenPhoto.Position = 0;
                this.chooseImageStream = e.ChosenPhoto;

                
                JpegInfo info = ExifReader.ReadJpeg(this.chooseImageStream, e.OriginalFileName);
                // TopRight maps to a quarter turn, BottomRight to a half turn and BottomLeft to
                // three quarters; values not listed, such as the mirrored ones, leave Roation
                // unchanged.
                switch (info.Orientation)
                { 
                    case ExifOrientation.TopLeft:
                    case ExifOrientation.Undefined:
                        this.Roation = 0;
                        break;
                    case ExifOrientation.TopRight:
                        this.Roation = MathHelper.PiOver2;
                        break;
                    case ExifOrientation.BottomRight:
                        this.Roation = MathHelper.Pi;
                        break;
                    case ExifOrientation.BottomLeft:
                        this.Roation = MathHelper.Pi + MathHelper.PiOver2;
                        break;
                    default:
                        break;
                }
                // Reading the EXIF data moved the stream on; Draw decodes it from the start.
                this.chooseImageStream.Position = 0;
                
                // Set only after the stream is rewound, so a later submit finds a picture ready to
                // convert.
                StateManager.Current.SetState<bool>("UseNewPic", true);
            }
        }

        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Update(elapsedTime, totalTime);
        }

        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);

            // Runs once per chosen picture: it decodes the stream to fit 146x146 and draws it
            // rotated about its centre into a 146x146 render target. The origin is half the
            // texture size and the destination starts at (73, 73), the target's centre, so a
            // 146x146 texture rotated by pi lands exactly on the target.
            if (chooseImageStream != null)
            {
                headImage = Texture2D.FromStream(spriteBatch.GraphicsDevice, chooseImageStream, 146, 146, false);
                RenderTarget2D renderTarget = null;
                renderTarget = new RenderTarget2D(spriteBatch.GraphicsDevice, 146, 146);
                spriteBatch.GraphicsDevice.SetRenderTarget(renderTarget);
                spriteBatch.GraphicsDevice.Clear(Color.Transparent);
                spriteBatch.Begin();
                spriteBatch.Draw(
                headImage,
                new Rectangle(73, 73, 146, 146),
                null,
                Color.White,
                this.Roation,
                new Vector2(this.headImage.Width, this.headImage.Height) / 2.0f,
                SpriteEffects.None,
                1);
                spriteBatch.End();
                spriteBatch.GraphicsDevice.SetRenderTarget(null);
                // headImage is pointed at the render target, so an upload sends the rotated
                // picture; the decoded source texture is no longer needed and is disposed.
                this.headImageBtn.Background = renderTarget;
                headImage.Dispose();
                headImage = this.headImageBtn.Background;
                this.chooseImageStream.Dispose();
                // Clearing the stream stops this conversion from running again on the next frame.
                this.chooseImageStream = null;
                this.Roation = 0.0f;
            }
        }
        /// <summary>
        /// Each call makes a new WebClient; the URL must be absolute or the Uri constructor throws.
        /// </summary>
        private void DownloadAvatar(string url)
        {
            Uri uri = new Uri(url, UriKind.Absolute);
            // send request to download the player's profile image
            WebClient webClient = new WebClient();
            webClient.OpenReadAsync(uri);
            webClient.OpenReadCompleted += webClient_OpenReadCompleted;
        }

        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // On error or cancellation the current avatar, if any, stays in place.
            if (e.Error != null || e.Cancelled)
            {
                return;
            }

            using (Stream stream = e.Result)
            {
                // Decoded to fit 146x146 and stored in headImage, so an upload without a new
                // picture would send this downloaded image.
                this.headImage = Texture2D.FromStream(game.GraphicsDevice,stream, 146, 146, true);
            }
            this.headImageBtn.Background = this.headImage;
        }

        /// <summary>
        /// "photoTask" shows the photo chooser and "camraTask" shows the camera; "Task" is set to
        /// "noTask" first, so a second call does not launch the task again.
        /// </summary>
        public void TaskStart()
        {
            if (StateManager.Current.GetState<string>("Task").Equals("photoTask"))
            {
                StateManager.Current.SetState<string>("Task", "noTask");
                this.photoChooserTask.Show();
            }
            else if (StateManager.Current.GetState<string>("Task").Equals("camraTask"))
            {
                StateManager.Current.SetState<string>("Task", "noTask");
                this.cameraCaptureTask.Show();
            }
        }
    }
}
