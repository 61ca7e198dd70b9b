/*
 * Shows the end-of-run results for the current game mode. It reads the latest and the highest
 * leaderboard entries for that mode and shows the run's distance score and the best score as image
 * digits. A name box edits the nickname on the latest entry, with retry, menu and online-submit
 * buttons. Each nickname edit is saved back to the leaderboard at once. Submitting switches the
 * back buffer to 480x800 portrait before opening the highscore screen, whose back handler restores
 * 800x480 landscape. Draw and Update use the number controls built in LoadContent, so LoadContent
 * must run first.
 */
using System;
using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.Collision2D;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Input.Touch;
using MelraRel.RoundyDash.Screens;
using Scoreloop.CoreSocial.API.Model;
using Scoreloop.CoreSocial.API;
using Scoreloop.CoreSocial;

namespace DoodleDash.Screens
{
	public class GameOverScreen : GameScreen
	{
		private Button button_retry;

		private Button button_menu;

		private Button button_submit;

		private InputBox input_name;

		private SpriteFont highScorefont;

		private ImageNumbers currentScoreNum;

		private ImageNumbers highScoreNum;

		private BackgroundContentManager bgContentManager;

		private Label NewRecord;

		private GameData current;

		private string newName = null;

		private BaseHighscoreScreen highScreen;

		public override void Initialize()
		{
			base.Initialize();
			// Centres the banner ad along the bottom edge: x = (back buffer width - AD_WIDTH) / 2
			// and y = back buffer height - AD_HEIGHT. The block is skipped when the game has no
			// banner.
			if ((base.Context as DoodleDashGame).BannerAd != null)
			{
				(base.Context as DoodleDashGame).BannerAd.DisplayRectangle = new Rectangle(((base.Context as DoodleDashGame).Graphics.PreferredBackBufferWidth - Config.AD_WIDTH) / 2, (base.Context as DoodleDashGame).Graphics.PreferredBackBufferHeight - Config.AD_HEIGHT, Config.AD_WIDTH, Config.AD_HEIGHT);
			}
		}

		protected override void LoadContent()
		{
			this.bgContentManager = (base.Context as DoodleDashGame).BackgroundContent;
			GameMode mode = StateManager.Current.GetState<GameMode>("Mode");
			// current is the entry the name box edits and SubmitScore sends; highest only supplies
			// the best-score figure.
			this.current = Leaderboard.Current.GetLatest(mode);
			GameData highest = Leaderboard.Current.GetHighest(mode);
			base.BackKeyPressed += new EventHandler<CancelEventArgs>(this.GameoverScreen_BackKeyPressed);
			// Four layers with ZIndex 1 to 4 order the background, buttons, name box and record
			// badge relative to each other.
			Layer backgroundLayer = new Layer
			{
				ZIndex = 1
			};
			Layer buttonLayer = new Layer
			{
				ZIndex = 2
			};
			Layer nameLayer = new Layer
			{
				ZIndex = 3
			};
			Layer recordLayer = new Layer
			{
				ZIndex = 4
			};
			this.highScorefont = this.bgContentManager.Get<SpriteFont>("Shared", "highscoreFont");
			backgroundLayer.AddChild(new Background
			{
				Image = base.Get<Texture2D>("Shared", "Bg_GameOver")
			});
			this.input_name = new InputBox();
			// Accepts one or more letters, digits, whitespace characters or any of _ - @ # $ % & .
			// *, and MaxLength caps the text at 10 characters.
			this.input_name.TextFilter = "^[a-z0-9A-Z\\s_\\-\\@\\#\\$\\%\\&\\.\\*]+$";
			this.input_name.MaxLength = 10;
			this.input_name.Font = this.highScorefont;
			this.input_name.Color = new Color(78, 76, 66);
			this.input_name.Width = 150;
			this.input_name.Height = 40;
			this.input_name.PaddingLeft = 10;
			this.input_name.Alignment = AlignmentType.Center;
			this.input_name.Position = new Vector2(353f, 217f);
			this.input_name.Text = this.current.Nickname;
			this.input_name.TextChanged += new EventHandler<TextChangeEventArgs>(this.input_name_TextChanged);
			nameLayer.AddChild(this.input_name);
			this.button_retry = new Button();
			this.button_retry.Background = base.Get<Texture2D>("Shared", "Button_Again");
			this.button_retry.Position = new Vector2(194f, 299f);
			this.button_retry.Pressed += new EventHandler<TouchEventArgs>(this.button_retry_Pressed);
			this.button_retry.Released += new EventHandler<TouchEventArgs>(this.button_retry_Released);
			buttonLayer.AddChild(this.button_retry);
			this.button_menu = new Button();
			this.button_menu.Background = base.Get<Texture2D>("Shared", "Button_Menu");
			this.button_menu.Position = new Vector2(507f, 299f);
			this.button_menu.Pressed += new EventHandler<TouchEventArgs>(this.button_menu_Pressed);
			this.button_menu.Released += new EventHandler<TouchEventArgs>(this.button_menu_Released);
			buttonLayer.AddChild(this.button_menu);
			this.button_submit = new Button();
			this.button_submit.Background = base.Get<Texture2D>("Shared", "Button_Submit");
			this.button_submit.Position = new Vector2(541f, 212f);
			this.button_submit.Pressed += new EventHandler<TouchEventArgs>(this.button_submit_Pressed);
			this.button_submit.Released += new EventHandler<TouchEventArgs>(this.button_submit_Released);
			buttonLayer.AddChild(this.button_submit);
			this.currentScoreNum = new ImageNumbers();
			this.currentScoreNum.Texture = base.Get<Texture2D>("Shared", "Figure1");
			this.currentScoreNum.Position = new Vector2(358f, 158f);
			this.currentScoreNum.Numbers = 0;
			// The cast to int applies before the division, so this is whole-number division. For
			// example, a Journey of 1234.7 becomes 1234 and then 123.
			this.currentScoreNum.Numbers = (int)StateManager.Current.GetState<float>("Journey") / 10;
			this.currentScoreNum.Margin = new Vector2(27f, 0f);
			this.highScoreNum = new ImageNumbers();
			this.highScoreNum.Texture = base.Get<Texture2D>("Shared", "Figure1");
			this.highScoreNum.Position = new Vector2(700f, 70f);
			this.highScoreNum.Numbers = 0;
			this.highScoreNum.Numbers = (int)highest.Score;
			this.highScoreNum.Margin = new Vector2(27f, 0f);
			this.NewRecord = new Label();
			this.NewRecord.Background = this.bgContentManager.Get<Texture2D>("Shared", "NewRecord");
			this.NewRecord.Position = new Vector2(507f, 118f);
			// A tie counts as a new record: a current 150 against a best of 150 shows the badge.
			if (this.highScoreNum.Numbers <= this.currentScoreNum.Numbers)
			{
				this.NewRecord.Visible = true;
			}
			else
			{
				this.NewRecord.Visible = false;
			}
			recordLayer.AddChild(this.NewRecord);
			base.AddLayer(backgroundLayer);
			base.AddLayer(buttonLayer);
			base.AddLayer(nameLayer);
			base.AddLayer(recordLayer);
			base.LoadContent();
		}

		/// <summary>
		/// Puts back the normal texture that the Pressed handler swapped out, then starts the
		/// online submission.
		/// </summary>
		private void button_submit_Released(object sender, TouchEventArgs e)
		{
			this.button_submit.Background = base.Get<Texture2D>("Shared", "Button_Submit");
			this.SubmitScore();
		}

		private void button_submit_Pressed(object sender, TouchEventArgs e)
		{
			AudioManager.Current.PlaySoundEffect("Button_Click");
			this.button_submit.Background = base.Get<Texture2D>("Shared", "Button_Submit_On");
		}

		/// <summary>
		/// The name on the latest entry is saved on every text change, not only on submit. Any
		/// exception is swallowed, so a failed save leaves the box showing text that was never
		/// stored.
		/// </summary>
		private void input_name_TextChanged(object sender, TextChangeEventArgs e)
		{
			try
			{
				this.newName = e.CurrentText;
				// Trims the text to MaxLength (10) in case the event carries longer text than the
				// box allows.
				if (this.newName.Length > this.input_name.MaxLength)
				{
					this.newName = this.newName.Substring(0, this.input_name.MaxLength);
				}
				if (this.current != null)
				{
					this.current.Nickname = this.newName;
					Leaderboard.Current.Update(this.current);
				}
			}
			catch
			{
			}
		}

		private void GameoverScreen_BackKeyPressed(object sender, CancelEventArgs e)
		{
			AudioManager.Current.PlaySoundEffect("Button_Click");
			this.Navigate(new MenuScreen());
		}

		/// <summary>
		/// Builds the highscore screen and a score controller from the shared slClient. It submits
		/// current.Score under the mode's ModeNo, then navigates. The RequestFailed and
		/// ScoreSubmitted handlers are empty, so the result of the request is not acted on here.
		/// Navigation follows the Submit call straight away and does not wait for a response. Any
		/// exception stops the method before navigation, and the player stays on this screen.
		/// </summary>
		public void SubmitScore()
		{
			try
			{
				this.highScreen = new BaseHighscoreScreen();
				this.highScreen.Icon = base.Get<Texture2D>("Shared", "Icon");
				this.highScreen.BackKeyPressed += new EventHandler<CancelEventArgs>(this.highScreen_BackKeyPressed);
				IScoreController scoreController = DoodleDashGame.slClient.CreateScoreController();
				scoreController.RequestFailed += delegate(object slSender, RequestControllerEventArgs<IRequestController> args)
				{
				};
				scoreController.ScoreSubmitted += delegate(object slSender, RequestControllerEventArgs<IScoreController> args)
				{
				};
				int modeNo = StateManager.Current.GetState<GameMode>("Mode").ModeNo;
				Score score = scoreController.CreateScore(this.current.Score, modeNo);
				try
				{
					// After Submit, the back buffer is set to 480x800 portrait and applied before
					// the highscore screen opens. highScreen_BackKeyPressed switches it back.
					scoreController.Submit(score);
					(base.Context as AEGame).Graphics.PreferredBackBufferWidth = 480;
					(base.Context as AEGame).Graphics.PreferredBackBufferHeight = 800;
					(base.Context as AEGame).Graphics.ApplyChanges();
					this.highScreen.Icon = base.Get<Texture2D>("Shared", "Icon");
					this.highScreen.OneModeName = "AE Doodle Dash";
					this.Navigate(this.highScreen);
				}
				catch
				{
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs on the highscore screen's back key. Only when no handler has cancelled the event
		/// does it restore 800x480 landscape and send that screen to the menu. The click sound
		/// plays in both cases.
		/// </summary>
		private void highScreen_BackKeyPressed(object sender, CancelEventArgs e)
		{
			AudioManager.Current.PlaySoundEffect("Button_Click");
			if (!e.Cancel)
			{
				(base.Context as AEGame).Graphics.PreferredBackBufferWidth = 800;
				(base.Context as AEGame).Graphics.PreferredBackBufferHeight = 480;
				(base.Context as AEGame).Graphics.ApplyChanges();
				(sender as BaseHighscoreScreen).Navigate(new MenuScreen());
			}
		}

		/// <summary>
		/// The digit controls belong to no layer, so they are drawn here after the layers and
		/// appear over them.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
		{
			base.Draw(spriteBatch, elapsedTime, totalTime);
			this.currentScoreNum.Draw(spriteBatch);
			this.highScoreNum.Draw(spriteBatch);
		}

		public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
		{
			// Stops the main music on every frame while this screen is shown, not just once on
			// entry.
			AudioManager.Current.StopSoundEffect("Main_Music");
			// The image-number controls are updated by hand each frame because the layer system
			// does not own them.
			this.currentScoreNum.Update();
			this.highScoreNum.Update();
			base.Update(elapsedTime, totalTime);
		}

		private void button_retry_Pressed(object sender, EventArgs e)
		{
			AudioManager.Current.PlaySoundEffect("Button_Click");
			this.button_retry.Background = base.Get<Texture2D>("Shared", "Button_Again_On");
		}

		/// <summary>
		/// Clears the game's restore flag, then starts a new GamePlayScreen. The button texture is
		/// left as is because the screen is left at once.
		/// </summary>
		private void button_retry_Released(object sender, EventArgs e)
		{
			(base.Context as DoodleDashGame).restore = false;
			this.Navigate(new GamePlayScreen());
		}

		private void button_menu_Pressed(object sender, EventArgs e)
		{
			AudioManager.Current.PlaySoundEffect("Button_Click");
			this.button_menu.Background = base.Get<Texture2D>("Shared", "Button_Menu_On");
		}

		/// <summary>
		/// Shares its destination with the back key, but the back-key path plays the click sound on
		/// the key press itself.
		/// </summary>
		private void button_menu_Released(object sender, EventArgs e)
		{
			this.Navigate(new MenuScreen());
		}
	}
}
