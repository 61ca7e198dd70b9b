/*
 * Draws an integer as a row of digit images cut from a single texture strip. Setting Texture
 * splits the strip's width into ten equal cells. Update turns each decimal digit of Numbers into
 * that cell's source rectangle. Draw renders the rectangles in order inside its own Begin/End
 * pair, shifting each one by Margin. Texture must be set before Update, and Update must run again
 * after Numbers changes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace DoodleDash
{
    public class ImageNumbers
    {
       
        private int Width, Height;
        private Texture2D texture;
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value;
                  // Integer division drops any remainder, e.g. a 250-pixel strip gives 25-pixel
                  // cells.
                  Width = texture.Width / ColumnCount;  //幅→分割
                  Height = texture.Height;
            }
        }

        public int Numbers { get; set; }
        public Vector2 Margin { get; set; }
        public Vector2 Position { get; set; }

        List<Rectangle> SourceRectangleList = new List<Rectangle>();
        /// <summary>
        /// Digit d sits in column d, so ten columns cover 0 through 9.
        /// </summary>
        private int ColumnCount = 10;
        /// <summary>
        /// One-based, so row 1 gives a vertical offset of zero.
        /// </summary>
        private int RowIndex = 1;
        public float Alpha = 1.0f;

        public ImageNumbers ()
        {
            
        }
        // =============================================================//
        // ===                   Update                            === //
        // =============================================================//
        public void Update()
        {
            // Clearing stops digits from an earlier, longer value from being drawn again.
            SourceRectangleList.Clear();
            string message = Numbers.ToString();

            
            for (int i=0; i < message.Length; i++)
            {
                //１文字ずつ切り出して、int型に変換
                int index = Convert.ToInt32(message.Substring(i, 1));
                // With 25-pixel cells, 307 yields x offsets 75, 0 and 175.
                Rectangle rect = new Rectangle(index * Width, (RowIndex - 1) * Height, Width, Height);
                SourceRectangleList.Add(rect);
            }
        }

        // =============================================================//
        // ===                   Draw                              === //
        // =============================================================//
        public void Draw(SpriteBatch batch)
        {
            batch.Begin();
            int i = 0 ;
            foreach (Rectangle rect in SourceRectangleList )
            {
                // The origin is the cell centre, so digit i is centred at Position plus i times
                // Margin. Alpha fades the white tint.
                batch.Draw(Texture,
                           Position + i * Margin,          //配置座標をMarginでずらす
                           rect,                                        // どの部分を取得したいか指定する
                           Color.White * Alpha ,
                           0f,
                           new Vector2(Width / 2, Height / 2),     //なにを原点(中心)にMarginしたいか
                           1f,
                           SpriteEffects.None,
                           1f);

                 i++;
            }
            batch.End();
        }
    }
}
