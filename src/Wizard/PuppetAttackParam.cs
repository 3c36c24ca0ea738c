/*
 * Bundles attack, life and a times count; only Times stays writable after construction.
 */
namespace Wizard
{
	public class PuppetAttackParam
	{
		// メンバ変数
		public int Attack { get; private set; }
		public int Life { get; private set; }
		public int Times;

		//コンストラクタ
		public PuppetAttackParam(int attack, int life, int times)
		{
			Attack = attack;
			Life = life;
			Times = times;
		}
	}
}
