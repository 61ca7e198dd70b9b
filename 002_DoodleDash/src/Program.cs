using System;
using System.Linq;
using Microsoft.Phone.Shell;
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
                // The phone's screen is a window here, so that it can turn to portrait (480x800)
                // for the highscore screen and back, as the phone did.
                game.Graphics.IsFullScreen = false;
                TouchPanel.EnableMouseTouchPoint = true;
                TouchPanel.EnableMouseGestures = true;
                game.Components.Add(new TouchScreen(game));
                PhoneApplicationService phone = PhoneApplicationService.Current;
                game.Activated += (sender, e) => phone.RaiseActivated();
                game.Deactivated += (sender, e) => phone.RaiseDeactivated();
                game.Exiting += (sender, e) => phone.RaiseClosing();
                if (args.Contains("--activated"))
                    phone.RaiseActivated();
                else
                    phone.RaiseLaunching();
                game.Run();
            }
        }
    }
}
