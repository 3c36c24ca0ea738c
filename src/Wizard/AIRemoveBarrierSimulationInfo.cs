/*
 * Gives the AI a working clone of a card's barrier collection, so it can add or remove damage cuts
 * and damage clipping limits and then estimate the damage the card would take. Every add and
 * deprive method forwards to that clone, and SimulateDamageAmount reads it.
 */
using UnityEngine;



namespace Wizard {
	/// <summary>
	/// カードAIが障壁除去を行うシミュレーション用のデータクラス。
	/// </summary>
	public class AIRemoveBarrierSimulationInfo {

		/// <summary>	障壁情報格納クラス。					</summary>
		private AIBarrierInfoCollection _barrierCollection;
		/// <summary>	障壁オーナーのカード。					</summary>
		public	AIVirtualCard			Owner {
			get;
			private	set;
		}



		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public AIRemoveBarrierSimulationInfo(AIVirtualCard owner) {

			Owner = owner;

			// A card without a barrier collection gets an empty one, so the other methods always
			// have a collection to call.
			_barrierCollection = owner.BarrierInfoCollection != null ? owner.BarrierInfoCollection.Clone() : new AIBarrierInfoCollection();
		}



		/// <summary>
		/// 保持している情報のコピーから自身のインスタンスを作成する。
		/// </summary>
		public AIRemoveBarrierSimulationInfo(AIRemoveBarrierSimulationInfo info) {

			Owner = info.Owner;

			// Owner is shared with the source, but the collection is cloned, so simulations can
			// branch from one state.
			_barrierCollection	= info._barrierCollection.Clone();
		}



		/// <summary>
		/// ダメージカット量を追加する。
		/// </summary>
		public void AddDamageCutAmount(int amount, AIDamageType damageType) {
			_barrierCollection.AddDamageCutInfo(amount, damageType);
		}



		/// <summary>
		/// ダメージ制限量を追加する。
		/// </summary>
		public void AddDamageClippingInfo(int amount, int range, AIDamageType damageType) {
			// The collection takes range after the damage type, so the argument order differs from
			// this method's.
			_barrierCollection.AddDamageClippingInfo(amount, damageType, range);
		}



		/// <summary>
		/// ダメージカット量をはく奪する。
		/// </summary>
		public void DepriveDamageCutAmount(int damage, AIDamageType damageType) {
			_barrierCollection.DepriveDamageCut(damage, damageType);
		}



		/// <summary>
		/// ダメージ制限量をはく奪する。
		/// </summary>
		public void DepriveDamageClippingInfo(int damage, int range, AIDamageType damageType) {
			_barrierCollection.DepriveDamageClipping(damage, damageType, range);
		}
		


		/// <summary>
		/// ダメージを計算する。
		/// </summary>
		/// <returns>ダメージ量。</returns>
		public int SimulateDamageAmount(int damage, bool isSkillDamage) {

			int tmpDamageAmount = damage;
			tmpDamageAmount	= _barrierCollection.CalcDamageAmount( Owner, tmpDamageAmount, isSkillDamage, false );

			// A negative result from the collection is clamped, so -3 becomes 0.
			return Mathf.Max( 0, tmpDamageAmount );
		}
	}
}
