using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// Helpers the framework and the game call on XNA types.
    /// </summary>
    public static class ExtensionMethods
    {
        private static readonly Dictionary<(GraphicsDevice, Color, int, int), Texture2D> solidTextures = new Dictionary<(GraphicsDevice, Color, int, int), Texture2D>();

        public static Rectangle ToRectangle(this Vector2 position, int width, int height)
        {
            return new Rectangle((int)position.X, (int)position.Y, width, height);
        }

        public static Point ToPoint(Vector2 position)
        {
            return new Point((int)position.X, (int)position.Y);
        }

        /// <summary>
        /// A width x height texture of one colour. Callers ask for it on every Draw, so each one is
        /// made once.
        /// </summary>
        public static Texture2D ToTexture2D(this Color color, GraphicsDevice graphicsDevice, int width, int height)
        {
            Texture2D texture;
            if (!solidTextures.TryGetValue((graphicsDevice, color, width, height), out texture))
            {
                texture = new Texture2D(graphicsDevice, width, height);
                Color[] data = new Color[width * height];
                Array.Fill(data, color);
                texture.SetData(data);
                solidTextures[(graphicsDevice, color, width, height)] = texture;
            }
            return texture;
        }

        /// <summary>
        /// A copy of the texture with its colours multiplied by their alpha.
        /// </summary>
        public static Texture2D ConvertToPremultipliedAlpha(this Texture2D texture)
        {
            Color[] data = new Color[texture.Width * texture.Height];
            texture.GetData(data);
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Color.FromNonPremultiplied(data[i].R, data[i].G, data[i].B, data[i].A);
            }
            Texture2D result = new Texture2D(texture.GraphicsDevice, texture.Width, texture.Height);
            result.SetData(data);
            return result;
        }

        /// <summary>
        /// The text cut with "..." so that it fits within maxWidth in the font.
        /// </summary>
        public static string Elide(this string text, int maxWidth, SpriteFont font)
        {
            if (string.IsNullOrEmpty(text) || font == null || font.MeasureString(text).X <= maxWidth)
            {
                return text;
            }
            const string ellipsis = "...";
            for (int length = text.Length - 1; length > 0; length--)
            {
                string elided = text.Substring(0, length) + ellipsis;
                if (font.MeasureString(elided).X <= maxWidth)
                {
                    return elided;
                }
            }
            return ellipsis;
        }

        /// <summary>
        /// Removes each of the positions from the list.
        /// </summary>
        public static void RemoveMultiplePosition(this List<Vector2> positions, Vector2[] remove)
        {
            foreach (Vector2 position in remove)
            {
                positions.Remove(position);
            }
        }
    }
}
