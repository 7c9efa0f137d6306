using System;

namespace DOSLibrary
{
	/// <summary>
	/// DOS例外パターンの説明です。
	/// </summary>
	public class DOSException : System.Exception
	{
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public DOSException(string Message)
			:base(Message)
		{
		}
	}
}
