/*
 * An XNA GameComponent that takes the Game in its constructor. Its Initialize and Update only call
 * the base, so it adds no behaviour of its own, and unlike the other screens it does not derive
 * from GameScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.WP7.GameFramework;
using MelraRel.WP7.GameFramework.UI;
using MelraRel.WP7.GameFramework.UI.Control;

namespace DoodleDash.Screens
{
    public class SettingScreen : GameComponent
    {
        #region Constructors

        public SettingScreen(Game game) : base(game)
        {
        }

        #endregion

        #region Initialization

        public override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        #endregion
    }
}
