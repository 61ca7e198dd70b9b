using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MelraRel.WP7.GameFramework.Input;

namespace MelraRel.WP7.GameFramework.UI
{
    /// <summary>
    /// The game's stack of screens. Screens are initialised on the next Update, once the device
    /// and the sounds exist; every screen updates every frame, only the topmost takes input, and
    /// all draw by ascending ZIndex.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        private readonly List<GameScreen> screens = new List<GameScreen>();
        private readonly HashSet<GameScreen> initialized = new HashSet<GameScreen>();
        private SpriteBatch spriteBatch;
        private long screenCounter;

        public ScreenManager(AEGame game) : base(game) { }

        public int Count
        {
            get { lock (screens) { return screens.Count; } }
        }

        /// <summary>
        /// The topmost screen, popups included; null when there is none.
        /// </summary>
        public GameScreen FocusScreen
        {
            get { return GetScreens().LastOrDefault(); }
        }

        /// <summary>
        /// The screens by ascending ZIndex; among equals the later added is above.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            lock (screens) { return screens.OrderBy(s => s.ZIndex).ToArray(); }
        }

        public void AddScreen(GameScreen screen)
        {
            screen.Parent = this;
            screen.Context = Game;
            lock (screens)
            {
                screenCounter++;
                if (string.IsNullOrEmpty(screen.Name))
                {
                    screen.Name = string.Format("{0}{1}", screen.GetType().Name, screenCounter);
                }
                screens.Add(screen);
            }
        }

        public void RemoveScreen(string name)
        {
            GameScreen screen;
            lock (screens)
            {
                screen = screens.FirstOrDefault(s => s.Name == name);
                if (screen == null) return;
                screens.Remove(screen);
                initialized.Remove(screen);
            }
            screen.UnloadContent();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            foreach (GameScreen screen in GetScreens())
            {
                bool added;
                lock (screens) { added = initialized.Add(screen); }
                if (added)
                {
                    screen.Initialize();
                }
            }
            GameScreen[] all = GetScreens();
            GameScreen top = all.LastOrDefault();
            foreach (GameScreen screen in all)
            {
                screen.ScreenState = screen == top ? ScreenState.Active : ScreenState.Hidden;
                screen.Update(gameTime.ElapsedGameTime, gameTime.TotalGameTime);
            }
            // A screen that left during the updates takes no input.
            if (top != null && GetScreens().Contains(top))
            {
                top.HandleInput(InputState.Current);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            GameScreen[] drawn;
            lock (screens) { drawn = screens.Where(s => initialized.Contains(s)).OrderBy(s => s.ZIndex).ToArray(); }
            foreach (GameScreen screen in drawn)
            {
                screen.Draw(spriteBatch, gameTime.ElapsedGameTime, gameTime.TotalGameTime);
            }
            base.Draw(gameTime);
        }
    }
}
