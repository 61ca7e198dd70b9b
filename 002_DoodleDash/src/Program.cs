using System;
using System.Linq;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace DoodleDash
{
    /// <summary>
    /// The start: on the phone the host created the game and raised its lifecycle events; here
    /// the phone stand-in raises them. `--activated` brings back a game the phone had closed.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            using (var game = new DoodleDashGame())
            {
                Prepare(game);
                if (args.Contains("--activated"))
                    PhoneApplicationService.Current.RaiseActivated();
                else
                    PhoneApplicationService.Current.RaiseLaunching();
                game.Run();
            }
        }

        /// <summary>
        /// Joins the game to the desktop as the phone's host did: a window, the mouse as touches,
        /// and the window's focus and exit as the phone's lifecycle events.
        /// </summary>
        public static void Prepare(DoodleDashGame game)
        {
            // The phone's screen is a window here, so that it can turn to portrait (480x800)
            // for the highscore screen and back, as the phone did.
            game.Graphics.IsFullScreen = false;
            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;
            game.Components.Add(new TouchScreen(game));
            PhoneApplicationService phone = PhoneApplicationService.Current;
            // The window's focus, which AEGame's own Activated and Deactivated (the phone's) hide.
            Game window = game;
            window.Activated += (sender, e) => phone.RaiseActivated();
            window.Deactivated += (sender, e) => phone.RaiseDeactivated();
            game.Exiting += (sender, e) => phone.RaiseClosing();
        }
    }
}
