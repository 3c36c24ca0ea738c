using Database;

namespace Wizard
{
	/// <summary>
	/// デッキ一覧UIで使用するパラメーター集
	/// </summary>
	public class DeckListUIParam
	{
		/// <summary>
		/// 対象フォーマット
		/// </summary>
		public Format Format { get; set; }
		/// <summary>
		/// 大会情報
		/// </summary>
		public ConventionInfo ConventionInfo { get; private set; }

		/// <summary>
		/// インスタンス生成
		/// </summary>
		public DeckListUIParam(Format format, ConventionInfo conventionInfo = null)
		{
			// Both values are stored exactly as passed; afterwards only Format can be replaced
			// from outside.
			this.Format = format;
			this.ConventionInfo = conventionInfo;
		}
	}
}
