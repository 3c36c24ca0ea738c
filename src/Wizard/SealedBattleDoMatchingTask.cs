namespace Wizard
{
	public class SealedBattleDoMatchingTask : DoMatchingBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="deckNo"></param>
		/// <param name="needInit"></param>
		/// <param name="log"></param>
		public SealedBattleDoMatchingTask(int deckNo, int needInit, int log)
		{
			type = ApiType.Type.ArenaSealedBattleDoMatching;
			SetParameter(deckNo, needInit, log);
		}

		/// <summary>
		/// レスポンスデータのパース
		/// </summary>
		/// <returns>結果コード</returns>
		protected override int Parse()
		{
			var ret = base.Parse();
			if (ret != 1)
			{//异常数据直接返回
				return ret;
			}

			// Only reached when the base parse returns 1.
			SettingDoMatchingData();

			return ret;
		}
	}

}
