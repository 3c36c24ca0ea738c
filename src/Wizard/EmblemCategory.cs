using Wizard.MasterData;
using brokenjp.CsvParser;

namespace Wizard
{
	public class EmblemCategory
	{
		/// <summary>
		/// ID
		/// </summary>
		public int Id { get;}

		/// <summary>
		/// 名前
		/// </summary>
		public string Name { get;}

		/// <summary>
		/// コンストラクタ.
		/// CSVから作られるときにこのコンストラクタがよばれる.
		/// </summary>
		public EmblemCategory (string[] columns)
		{
			// Column order is fixed: id, then the text id of the name, translated at construction.
			// int.Parse throws on a non-numeric id.
			var index = 0;
			Id = int.Parse (columns [index++]);
			Name = ConvertToCategoryText (columns [index++]);
		}

		/// <summary>
		/// カテゴリ名のIDから翻訳テキストを出力
		/// </summary>
		private string ConvertToCategoryText (string textId)
		{
			return Data.Master.GetEmblemCategoryText (textId);
		}
	}
}
