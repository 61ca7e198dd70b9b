/*
 * Looping two-frame sprite for a button, cut from a 2 x 1 sheet of 100 x 70 frames in the "Shared"
 * texture named by the name passed in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using MelraRel.WP7.GameFramework;

namespace DoodleDash.Sprites
{
    public class ButtonSprite : MelraRel.WP7.GameFramework.Sprite.Sprite
    {
        BackgroundContentManager BgContentManager;

        public ButtonSprite(BackgroundContentManager backgroundContent, string name)
        {
            this.Name = name;
            this.BgContentManager = backgroundContent;
            this.Texture = BgContentManager.Get<Texture2D>("Shared", name);
            // 1666666 ticks of 100 ns each is about 0.167 s per frame, which is roughly six frames
            // a second.
            this.TimeSpanPerFrame = TimeSpan.FromTicks(1666666);
            this.FrameSize = new Point(100, 70);
            this.CurrentFrame = new Point(0, 0);
            this.SheetSize = new Point(2, 1);
            this.IsFrameLoop = true;
        }
    }
}
