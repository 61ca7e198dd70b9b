// Stand-in for the phone's ad SDK (Microsoft.Advertising, Microsoft.Advertising.Mobile.Xna).
// It serves no ads: a visible banner draws as a plain blank box at its DisplayRectangle, and on
// the next update each new banner reports the error the service gave when it had no ad.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Advertising;

namespace Microsoft.Advertising
{
    public class AdErrorEventArgs : EventArgs
    {
        public Exception Error { get; set; }
    }
}

namespace Microsoft.Advertising.Mobile.Xna
{
    public class DrawableAd
    {
        public Color BorderColor { get; set; }
        public bool BorderEnabled { get; set; }
        public Rectangle DisplayRectangle { get; set; }
        public bool DropShadowEnabled { get; set; }
        public double LocationLatitude { get; set; }
        public double LocationLongitude { get; set; }
        public bool Visible { get; set; } = true;
        public event EventHandler<AdErrorEventArgs> ErrorOccurred;
        internal bool ErrorReported { get; private set; }

        internal void ReportNoAd()
        {
            ErrorReported = true;
            ErrorOccurred?.Invoke(this, new AdErrorEventArgs { Error = new Exception("No ad available.") });
        }
    }

    public class AdGameComponent : DrawableGameComponent
    {
        private readonly List<DrawableAd> ads = new List<DrawableAd>();
        private SpriteBatch spriteBatch;
        private Texture2D blank;

        public static AdGameComponent Current { get; private set; }

        internal IReadOnlyList<DrawableAd> Ads { get { return ads; } }

        private AdGameComponent(Game game) : base(game)
        {
            DrawOrder = int.MaxValue;
        }

        /// <summary>
        /// applicationId is ignored here, and a second call with the same game keeps the existing
        /// component.
        /// </summary>
        public static void Initialize(Game game, string applicationId)
        {
            if (Current == null || Current.Game != game) Current = new AdGameComponent(game);
        }

        /// <summary>
        /// adUnitId and autoRefreshEnabled are ignored, and no ad is ever requested, unlike the
        /// real SDK, which fetches ads for the unit and refreshes them when auto-refresh is on.
        /// </summary>
        public DrawableAd CreateAd(string adUnitId, Rectangle displayRectangle, bool autoRefreshEnabled)
        {
            var ad = new DrawableAd { DisplayRectangle = displayRectangle };
            ads.Add(ad);
            return ad;
        }

        public void RemoveAll() { ads.Clear(); }

        public override void Update(GameTime gameTime)
        {
            foreach (DrawableAd ad in ads.ToArray())
            {
                if (!ad.ErrorReported) ad.ReportNoAd();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch ??= new SpriteBatch(GraphicsDevice);
            if (blank == null)
            {
                blank = new Texture2D(GraphicsDevice, 1, 1);
                blank.SetData(new[] { Color.White });
            }
            spriteBatch.Begin();
            foreach (DrawableAd ad in ads)
            {
                if (ad.Visible) spriteBatch.Draw(blank, ad.DisplayRectangle, Color.LightGray);
            }
            spriteBatch.End();
        }
    }
}
