// Stand-in for the phone-only Texture2D.FromStream(GraphicsDevice, Stream, width, height, zoom):
// zoom false fits the picture inside width x height keeping its proportions, true fills it.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class PhoneTextureExtensions
    {
        extension(Texture2D)
        {
            public static Texture2D FromStream(GraphicsDevice graphicsDevice, Stream stream, int width, int height, bool zoom)
            {
                using (Texture2D source = Texture2D.FromStream(graphicsDevice, stream))
                {
                    int targetWidth = width, targetHeight = height;
                    if (!zoom)
                    {
                        float scale = Math.Min((float)width / source.Width, (float)height / source.Height);
                        targetWidth = Math.Max(1, (int)(source.Width * scale));
                        targetHeight = Math.Max(1, (int)(source.Height * scale));
                    }
                    var target = new RenderTarget2D(graphicsDevice, targetWidth, targetHeight);
                    var previous = graphicsDevice.GetRenderTargets();
                    graphicsDevice.SetRenderTarget(target);
                    graphicsDevice.Clear(Color.Transparent);
                    using (var batch = new SpriteBatch(graphicsDevice))
                    {
                        batch.Begin();
                        batch.Draw(source, new Rectangle(0, 0, targetWidth, targetHeight), Color.White);
                        batch.End();
                    }
                    graphicsDevice.SetRenderTargets(previous);
                    return target;
                }
            }
        }
    }
}
