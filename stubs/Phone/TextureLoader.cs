// Stand-in for the phone-only Texture2D.FromStream(GraphicsDevice, Stream, width, height, zoom):
// zoom false fits the picture inside width x height keeping its proportions, true fills it.
// The scaling is done on the pixels, so it works from any thread, as the callers need.
using System;
using System.IO;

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
                    Color[] pixels = new Color[source.Width * source.Height];
                    source.GetData(pixels);
                    Color[] scaled = new Color[targetWidth * targetHeight];
                    for (int y = 0; y < targetHeight; y++)
                    {
                        for (int x = 0; x < targetWidth; x++)
                        {
                            scaled[y * targetWidth + x] = pixels[y * source.Height / targetHeight * source.Width + x * source.Width / targetWidth];
                        }
                    }
                    var target = new Texture2D(graphicsDevice, targetWidth, targetHeight);
                    target.SetData(scaled);
                    return target;
                }
            }
        }
    }
}
