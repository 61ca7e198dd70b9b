using System;

namespace MelraRel.WP7.GameFramework
{
	#region TextChangeEventArgs class

	/// <summary>
	/// 文字列が変更されたときのイベントの引数データクラス
	/// </summary>
	public class TextChangeEventArgs : EventArgs
	{
		/// <summary>
		/// 元の文字列を取得または設定する
		/// </summary>
		public string OriginalText { get; set; }

		/// <summary>
		/// 変更後の文字列を取得する
		/// </summary>
		public string CurrentText { get; set; }

		/// <summary>
		/// TextChangeEventArgs クラスの新しいインスタンスを初期化する
		/// </summary>
		/// <param name="originalText">元の文字列</param>
		/// <param name="currentText">変更後の文字列</param>
		public TextChangeEventArgs(string originalText, string currentText)
		{
			// Both strings are stored as passed, with no null check, so either text may reach
			// handlers as null.
			OriginalText = originalText;
			CurrentText = currentText;
		}
	}

	#endregion

}
