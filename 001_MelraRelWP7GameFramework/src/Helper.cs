#region Using Statements
#region System
using System.Linq;
using System.IO;
#endregion
#region Microsoft.Xna.Framework (Game, Graphics)
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion
#region Microsoft.Phone
using Microsoft.Phone;
#endregion
#endregion

namespace MelraRel.WP7.GameFramework
{
  /// <summary>
  /// Provides general helper methods.
  /// </summary>
  public static class Helper
  {
    #region Public Members
    /// <summary>
    /// Both blend states are created on the first load and reused by every later call.
    /// </summary>
    public static BlendState blendAlpha;
    public static BlendState blendColor;
    #endregion

    #region Methods
    /// <summary>
    /// Loads an image from the resource stream.
    /// </summary>
    /// <param name="graphics"></param>
    /// <param name="path">The path to the .png file</param>
    /// <returns><see cref="Texture2D"/> image</returns>
    public static Texture2D LoadTextureStream(GraphicsDevice graphics, string path)
    {
      Texture2D result = null;

      // The path is resolved in the title's package, and the stream is closed once the texture is
      // built.
      using (Stream fileStream = TitleContainer.OpenStream(path))
      {
        result = LoadTextureStream(graphics, fileStream);
      }

      return result;
    }

    /// <summary>
    /// Loads an image from the stream.
    /// </summary>
    /// <param name="graphics"></param>
    /// <param name="stream">The stream</param>
    /// <returns><see cref="Texture2D"/> image</returns>
    public static Texture2D LoadTextureStream(GraphicsDevice graphics, Stream stream)
    {
      Texture2D result = null;
      RenderTarget2D texture = null;
      result = Texture2D.FromStream(graphics, stream);
      // The copy goes into a render target of the same size, and that render target is what the
      // method returns.
      texture = new RenderTarget2D(graphics, result.Width, result.Height);
      graphics.SetRenderTarget(texture);
      // The two passes below write all four channels with destination weight zero, so the black
      // clear never shows.
      graphics.Clear(Color.Black);

      // Ensures the target has taken on the alpha of the source.
      if (blendColor == null)
      {
        blendColor = new BlendState();
        // The first pass writes colour only, multiplied by source alpha. A pixel (200, 100, 50) at
        // alpha 128 becomes about (100, 50, 25).
        blendColor.ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue;
        blendColor.AlphaDestinationBlend = Blend.Zero;
        blendColor.ColorDestinationBlend = Blend.Zero;
        blendColor.AlphaSourceBlend = Blend.SourceAlpha;
        blendColor.ColorSourceBlend = Blend.SourceAlpha;
      }
      SpriteBatch spriteBatch = new SpriteBatch(graphics);
      spriteBatch.Begin(SpriteSortMode.Immediate, blendColor);
      spriteBatch.Draw(result, result.Bounds, Color.White);
      spriteBatch.End();

      // Ensures the newly drawn texture has taken on the alpha from the
      // loaded texture as well.
      if (blendAlpha == null)
      {
        blendAlpha = new BlendState();
        // The second pass copies alpha unchanged. The result is premultiplied alpha, which is what
        // XNA 4.0's default AlphaBlend expects.
        blendAlpha.ColorWriteChannels =  ColorWriteChannels.Alpha;
        blendAlpha.AlphaDestinationBlend = Blend.Zero;
        blendAlpha.ColorDestinationBlend = Blend.Zero;
        blendAlpha.AlphaSourceBlend = Blend.One;
        blendAlpha.ColorSourceBlend = Blend.One;
      }
      spriteBatch.Begin(SpriteSortMode.Immediate, blendAlpha);
      spriteBatch.Draw(result, result.Bounds, Color.White);
      spriteBatch.End();

      // The back buffer is restored first; the result cannot be drawn as a texture while it is
      // still the active target.
      graphics.SetRenderTarget(null);
      // The decoded source and the batch were only needed for the copy.
      spriteBatch.Dispose();
      result.Dispose();

      return texture;
    }
    #endregion
  }
}
