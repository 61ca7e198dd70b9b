/*
 * Adds collision tests to the player-controlled sprite against three kinds of target: a
 * MultipleAutomaticSprite with several visible positions, a SingleAutomaticSprite, and another
 * UserSprite. Each test either asks Collision.Intersects about the two collision shapes, or, when
 * precise is true, scans the overlap of the two bounding rectangles pixel by pixel and compares
 * alpha in both sprites' TextureData. The overloads without precise pass false. The precise path
 * needs TextureData filled beforehand, and any failure while reading it surfaces as an exception
 * naming ScanTextureDataForPreciseCollision.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace MelraRel.WP7.GameFramework.Sprite
{
	#region UserSprite class

	/// <summary>
	/// プレイヤーが操作するスプライトクラス
	/// </summary>
	public class UserSprite : Sprite
	{
		/// <summary>
		/// UserSprite クラスを初期化する
		/// </summary>
		public UserSprite() : this(false){ }

		/// <summary>
		/// UserSprite クラスの新しいインスタンスを初期化する
		/// </summary>
		/// <param name="preciseCollision">ピクセル単位の衝突判定を有効にするならtrue、無効にするならfalse</param>
		public UserSprite(bool preciseCollision) : base(preciseCollision) { }

		/// <summary>
		/// (基本となる)衝突判定を検出して、当たっていればtrue、それ以外ならfalseを返す
		/// </summary>
		/// <param name="target">衝突判定を検出するスプライト</param>
		/// <param name="precise">ピクセル単位の衝突判定を有効にならtrue、無効ならfalse</param>
		/// <param name="collisionPositions">衝突した場所のリスト</param>
		/// <returns>衝突判定の結果</returns>
		public virtual bool DetectCollision(MelraRel.WP7.GameFramework.Sprite.MultipleAutomaticSprite target, out Vector2[] collisionPositions, bool precise)
		{
			bool isHit = false;
			// The out parameter must be assigned before any exit, so it starts as an empty array
			// and is replaced at the end.
			collisionPositions = new Vector2[0];
			// Collects the hit positions; the Contains checks below keep two instances at an equal
			// Vector2 from being reported twice.
			List<Vector2> positionList = new List<Vector2>();
			
			// Each visible position is tested on its own; with none, the method returns false and
			// an empty array.
			for (int i = 0; i < target.VisiblePositions.Count; i++)
			{
				if (precise)
				{
					Rectangle rectangle = target.GetBounds(i, true);

					// 交差している領域
					int top = Math.Max(this.Bounds.Top, rectangle.Top);
					// The overlap of the two rectangles; if they do not touch, bottom <= top or
					// right <= left and the scan loops never run. Example: Top 10/Bottom 40
					// against Top 30/Bottom 60 scans rows 30 to 39.
					int bottom = Math.Min(this.Bounds.Bottom, rectangle.Bottom);
					int left = Math.Max(this.Bounds.Left, rectangle.Left);
					int right = Math.Min(this.Bounds.Right, rectangle.Right);

					// ピクセルが重なっているかのフラグ
					bool hasIntersection = false;

					for (int y = top; y < bottom; y++)
					{
						// The inner break only leaves the x loop, so this check stops the row loop
						// after the first overlapping pixel.
						if (hasIntersection)
						{
							break;
						}

						for (int x = left; x < right; x++)
						{
							try
							{
								// Index into row-major pixel data Texture.Width wide: frame row
								// band, row within frame, frame column, then column within frame.
								// Example: width 128, 32x32 bounds at (100,50), frame (1,0), pixel
								// (105,60) gives 1280 + 32 + 5 = 1317.
								Color a = this.TextureData[this.Texture.Width * this.CurrentFrame.Y * this.Bounds.Height + this.Texture.Width * (y - this.Bounds.Top) + this.Bounds.Width * this.CurrentFrame.X + x - this.Bounds.Left];
								Color b = target.TextureData[target.Texture.Width * target.CurrentFrame.Y * rectangle.Height + target.Texture.Width * (y - rectangle.Top) + rectangle.Width * target.CurrentFrame.X + x - rectangle.Left];
								// A pixel counts as solid only when its alpha exceeds 25 in both
								// sprites.
								if (a.A > 25 && b.A > 25)
								{
									hasIntersection = true;
									break;
								}
							}
							catch
							{
								// Every exception from the lookups, such as missing data or an
								// out-of-range index, is replaced by this one and the original is
								// not kept.
								throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
							}
						}
					}

					if (hasIntersection)
					{
						isHit = true;
						if (!positionList.Contains(target.VisiblePositions[i]))
						{
							positionList.Add(target.VisiblePositions[i]);
						}
					}
				}
				else
				{
					// Without precise, only the collision shapes are compared, using the i-th
					// instance's shape.
					if (Collision.Intersects(target.GetCollision(i, true)))
					{
						isHit = true;
						if (!positionList.Contains(target.VisiblePositions[i]))
						{
							positionList.Add(target.VisiblePositions[i]);
						}
					}
				}
			}

			collisionPositions = positionList.ToArray();

			return isHit;
		}

		/// <summary>
		/// (基本となる)衝突判定を検出して、当たっていればtrue、それ以外ならfalseを返す
		/// </summary>
		/// <param name="target">衝突判定を検出するスプライト</param>
		/// <param name="collisionPositions">衝突した場所のリスト</param>
		/// <returns>衝突判定の結果</returns>
		public virtual bool DetectCollision(MelraRel.WP7.GameFramework.Sprite.MultipleAutomaticSprite target, out Vector2[] collisionPositions)
		{
			// Shape-only test, same as calling with precise set to false.
			return this.DetectCollision(target, out collisionPositions, false);
		}

		/// <summary>
		/// (基本となる)衝突判定を検出して、当たっていればtrue、それ以外ならfalseを返す
		/// </summary>
		/// <param name="target">衝突判定を検出するスプライト</param>
		/// <param name="precise">ピクセル単位の衝突判定を有効ならtrue、無効ならfalse</param>
		/// <returns>衝突判定の結果</returns>
		public virtual bool DetectCollision(MelraRel.WP7.GameFramework.Sprite.SingleAutomaticSprite target, bool precise)
		{
			bool isHit = false;
			if (precise)
			{
				// The single target has one rectangle, so its Bounds are used directly instead of
				// a per-instance rectangle.
				Rectangle rectangle = target.Bounds;

				// 交差している領域
				int top = Math.Max(this.Bounds.Top, rectangle.Top);
				int bottom = Math.Min(this.Bounds.Bottom, rectangle.Bottom);
				int left = Math.Max(this.Bounds.Left, rectangle.Left);
				int right = Math.Min(this.Bounds.Right, rectangle.Right);

				// ピクセルが重なっているかのフラグ
				bool hasIntersection = false;

				for (int y = top; y < bottom; y++)
				{
					if (hasIntersection)
					{
						break;
					}

					for (int x = left; x < right; x++)
					{
						try
						{
							// Same frame-aware index as the other overloads; the target's
							// rectangle supplies the frame width and height.
							Color a = this.TextureData[this.Texture.Width * this.CurrentFrame.Y * this.Bounds.Height + this.Texture.Width * (y - this.Bounds.Top) + this.Bounds.Width * this.CurrentFrame.X + x - this.Bounds.Left];
							Color b = target.TextureData[target.Texture.Width * target.CurrentFrame.Y * rectangle.Height + target.Texture.Width * (y - rectangle.Top) + rectangle.Width * target.CurrentFrame.X + x - rectangle.Left];
							if (a.A > 25 && b.A > 25)
							{
								hasIntersection = true;
								break;
							}
						}
						catch
						{
							throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
						}
					}
				}

				if (hasIntersection)
				{
					isHit = true;
				}
			}
			else
			{
				// A shape overlap alone decides the result here; no pixels are read.
				if (Collision.Intersects(target.Collision))
				{
					isHit = true;
				}
			}

			return isHit;
		}

		/// <summary>
		/// (基本となる)衝突判定を検出して、当たっていればtrue、それ以外ならfalseを返す
		/// </summary>
		/// <param name="target">衝突判定を検出するスプライト</param>
		/// <returns>衝突判定の結果</returns>
		public virtual bool DetectCollision(MelraRel.WP7.GameFramework.Sprite.SingleAutomaticSprite target)
		{
			// Shape-only test against a single automatic sprite.
			return this.DetectCollision(target, false);
		}

		/// <summary>
		/// (基本となる)衝突判定を検出して、当たっていればtrue、それ以外ならfalseを返す
		/// </summary>
		/// <param name="target">衝突判定を検出するスプライト</param>
		/// <param name="precise">ピクセル単位の衝突判定を有効ならtrue、無効ならfalse</param>
		/// <returns>衝突判定の結果</returns>
		public virtual bool DetectCollision(MelraRel.WP7.GameFramework.Sprite.UserSprite target, bool precise)
		{
			bool isHit = false;
			if (precise)
			{
				// The precise test treats the other user sprite the same way as a single automatic
				// sprite.
				Rectangle rectangle = target.Bounds;

				// 交差している領域
				int top = Math.Max(this.Bounds.Top, rectangle.Top);
				int bottom = Math.Min(this.Bounds.Bottom, rectangle.Bottom);
				int left = Math.Max(this.Bounds.Left, rectangle.Left);
				int right = Math.Min(this.Bounds.Right, rectangle.Right);

				// ピクセルが重なっているかのフラグ
				bool hasIntersection = false;

				for (int y = top; y < bottom; y++)
				{
					if (hasIntersection)
					{
						break;
					}

					for (int x = left; x < right; x++)
					{
						try
						{
							Color a = this.TextureData[this.Texture.Width * this.CurrentFrame.Y * this.Bounds.Height + this.Texture.Width * (y - this.Bounds.Top) + this.Bounds.Width * this.CurrentFrame.X + x - this.Bounds.Left];
							Color b = target.TextureData[target.Texture.Width * target.CurrentFrame.Y * rectangle.Height + target.Texture.Width * (y - rectangle.Top) + rectangle.Width * target.CurrentFrame.X + x - rectangle.Left];
							if (a.A > 25 && b.A > 25)
							{
								hasIntersection = true;
								break;
							}
						}
						catch
						{
							throw new Exception("Call ScanTextureDataForPreciseCollision method first.");
						}
					}
				}

				if (hasIntersection)
				{
					isHit = true;
				}
			}
			else
			{
				if (Collision.Intersects(target.Collision))
				{
					isHit = true;
				}
			}

			return isHit;
		}

		/// <summary>
		/// (基本となる)衝突判定を検出して、当たっていればtrue、それ以外ならfalseを返す
		/// </summary>
		/// <param name="target">衝突判定を検出するスプライト</param>
		/// <returns>衝突判定の結果</returns>
		public virtual bool DetectCollision(MelraRel.WP7.GameFramework.Sprite.UserSprite target)
		{
			// Shape-only test against another user sprite.
			return this.DetectCollision(target, false);
		}
	}

	#endregion
}
