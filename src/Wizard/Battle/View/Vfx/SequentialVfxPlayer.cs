/*
 * Plays a queue of child effects one after another, each starting only after the previous reports
 * IsEnd. Register adds children and drops any that report no content. Update dequeues, plays and
 * advances one child at a time, keeping it in _currentVfx until it finishes. The player counts as
 * ended once both the queue and the current slot are empty, so a player with nothing registered is
 * finished before its first update. Cancel, Remove and Clear reshape the pending queue, and the
 * Get methods flatten nested players for inspection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wizard.Battle.View.Vfx {
	/// <summary>
	/// 登録されたVfxを順番に再生するプレイヤー
	/// </summary>
	public class SequentialVfxPlayer : VfxBase {
		#region Field

		/// <summary>
		/// 現在再生中のVfx
		/// </summary>
		private VfxBase _currentVfx;

		/// <summary>
		/// 再生するVfx
		/// </summary>
		private Queue<VfxBase> _vfxQueue = new Queue<VfxBase>();

		#endregion Field

		#region Property

		/// <summary>
		/// 終了したかどうか
		/// </summary>
		public override bool IsEnd {
			get {
				return !_vfxQueue.Any() && _currentVfx == null;
			}
		}

		#endregion Property

		#region Method

		/// <summary>
		/// コンストラクタ
		/// </summary>
		protected SequentialVfxPlayer() {
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="vfxCollection">再生するVfxを並び順で表すコレクション</param>
		protected SequentialVfxPlayer(IEnumerable<VfxBase> vfxCollection) {
			foreach (VfxBase vfx in vfxCollection) {
				Register(vfx);
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="vfxCollection">再生するVfxを並び順で表すコレクション</param>
		protected SequentialVfxPlayer(params VfxBase[] vfxCollection) {
			foreach (VfxBase vfx in vfxCollection) {
				Register(vfx);
			}
		}

		/// <summary>
		/// 再生を進める
		/// </summary>
		/// <param name="dt">経過時刻</param>
		/// <param name="effectVfxList">エフェクトVfxリスト</param>
		public override void Update(float dt, List<IEffectVfx> effectVfxList) {
			base.Update(dt, effectVfxList);

			//終わっていたならやめる
			if (IsEnd) return;

			// A child is dequeued and played inside Update, not in Play, and is updated in the
			// same call with the full dt. Once it ends the slot is cleared, and the next child
			// starts on the following update, so every child takes at least one update.
			try {
				//現在の演出がなかったら次以降の演出で一番早いのを選ぶ
				if (_currentVfx == null) {
					//playする
					VfxBase vfx = _vfxQueue.Dequeue();
					vfx.Play();
					_currentVfx = vfx;
				}

				//演出を進める
				_currentVfx.Update(dt, effectVfxList);

				//終わっていたら再生エフェクトリストに何かある場合登録する
				if (_currentVfx.IsEnd) {
					//EffectVfxリストの登録
					VfxMgr.CheckAndAddEffectVfxList(_currentVfx, effectVfxList);
					//演出を破棄する
					_currentVfx = null;
				}
			} catch (Exception) {
				// If a child throws, it is dropped without rethrowing, and the next queued child
				// starts on the following update.
				_currentVfx = null;
			}
		}

		/// <summary>
		/// 指定したVfxを登録する
		/// </summary>
		/// <typeparam name="T">VfxBase継承型</typeparam>
		/// <param name="vfx">登録するVfx</param>
		public void Register<T>(T vfx) where T : VfxBase {
			// Children whose IsVfxNonEmpty is false are never queued, which is how empty nested
			// sequences drop out of a parent.
			if (!vfx.IsVfxNonEmpty()) return;

			_vfxQueue.Enqueue(vfx);
		}

		/// <summary>
		/// 指定したVfxをコレクションで指定した順で登録する
		/// </summary>
		/// <typeparam name="T">オブジェクト型</typeparam>
		/// <param name="vfxCollection">登録するVfxのコレクション</param>
		public void Register<T>(IEnumerable<T> vfxCollection) where T : VfxBase {
			foreach (T t in vfxCollection) {
				Register(t);
			}
		}

		/// <summary>
		/// 演出をキャンセルするコレクション
		/// </summary>
		/// <returns>呼び出し側</returns>
		public override VfxBase Cancel() {
			//キューのサイズ分の初期キャパシティを指定したキューを作る
			Queue<VfxBase> returnQueue = new Queue<VfxBase>(_vfxQueue.Count);
			//キャンセルして得られたキューのコレクションに入れ替えて返す
			//_vfxQueueは更新していく際中にキャンセルされる場合があるのでその場合でも動くような書き方を採用する
			while (_vfxQueue.Any()) {
				// Each pending child is replaced by what its own Cancel returns, and the child in
				// _currentVfx is left as it is. A new queue is built and swapped in, so the loop
				// works even when this runs in the middle of an update.
				returnQueue.Enqueue(_vfxQueue.Dequeue().Cancel());
			}
			_vfxQueue = returnQueue;
			return this;
		}

		/// <summary>
		/// 再生している演出が存在するかを返す
		/// </summary>
		public override bool IsVfxNonEmpty() {
			// Only pending children are checked, not _currentVfx; the result is true if at least
			// one has content, and an empty queue gives false.
			return _vfxQueue.Any(v => v.IsVfxNonEmpty());
		}

		/// <summary>
		/// 再生中の演出を指定した演出のみ削除する
		/// </summary>
		public void Remove(VfxBase vfx) {
			// Removes every pending entry equal to vfx by reference; the current child is not
			// touched, and a vfx that is not queued leaves the queue unchanged.
			_vfxQueue = new Queue<VfxBase>(_vfxQueue.Where((s) => s != vfx));
		}

		public override List<string> GetVfxNames() {
			List<string> list = new List<string>();
			if (_currentVfx != null) {
				// Matches on the type name's text, so a nested parallel or sequential player adds
				// its children's names before its own. A subclass whose type name contains neither
				// string is listed by its own name only.
				if (_currentVfx.GetType().ToString().Contains(typeof(ParallelVfxPlayer).Name)) {
					list.AddRange(((ParallelVfxPlayer)_currentVfx).GetVfxNames());
				} else if (_currentVfx.GetType().ToString().Contains(typeof(SequentialVfxPlayer).Name)) {
					list.AddRange(((SequentialVfxPlayer)_currentVfx).GetVfxNames());
				}
				list.Add(_currentVfx.GetType().ToString());
			}
			foreach (VfxBase vfx in _vfxQueue) {
				// Pending entries that already report IsEnd are left out.
				if (!vfx.IsEnd) {
					if (vfx.GetType().ToString().Contains(typeof(ParallelVfxPlayer).Name)) {
						list.AddRange(((ParallelVfxPlayer)vfx).GetVfxNames());
					} else if (vfx.GetType().ToString().Contains(typeof(SequentialVfxPlayer).Name)) {
						list.AddRange(((SequentialVfxPlayer)vfx).GetVfxNames());
					}
					list.Add(vfx.GetType().ToString());
				}
			}

			return list;
		}

		public Queue<VfxBase> GetVfxQueue() {
			Queue<VfxBase> queueResult = new Queue<VfxBase>();
			if (_currentVfx != null) {
				// This uses is-checks, so subclasses of the two player types are expanded too;
				// each container comes after its own children in the result.
				if (_currentVfx is ParallelVfxPlayer) {
					foreach (VfxBase item in ((ParallelVfxPlayer)_currentVfx).GetVfxQueue()) {
						queueResult.Enqueue(item);
					}
				} else if (_currentVfx is SequentialVfxPlayer) {
					foreach (VfxBase item in ((SequentialVfxPlayer)_currentVfx).GetVfxQueue()) {
						queueResult.Enqueue(item);
					}
				}
				queueResult.Enqueue(_currentVfx);
			}
			foreach (VfxBase vfx in _vfxQueue) {
				if (!vfx.IsEnd) {
					if (vfx is ParallelVfxPlayer) {
						foreach (VfxBase item in ((ParallelVfxPlayer)vfx).GetVfxQueue()) {
							queueResult.Enqueue(item);
						}
					} else if (vfx is SequentialVfxPlayer) {
						foreach (VfxBase item in ((SequentialVfxPlayer)vfx).GetVfxQueue()) {
							queueResult.Enqueue(item);
						}
					}
					queueResult.Enqueue(vfx);
				}
			}

			return queueResult;
		}

		/// <summary>
		/// コンストラクタを隠蔽するCreate
		/// </summary>
		/// <param name="vfxCollection">再生するVfxを並び順で表すコレクション</param>
		public static SequentialVfxPlayer Create(IEnumerable<VfxBase> vfxCollection) {
			return new SequentialVfxPlayer(vfxCollection);
		}

		/// <summary>
		/// コンストラクタを隠蔽するCreate
		/// </summary>
		/// <param name="vfxCollection">再生するVfxを並び順で表すコレクション</param>
		public static SequentialVfxPlayer Create(params VfxBase[] vfxCollection) {
			return new SequentialVfxPlayer(vfxCollection);
		}

		/// <summary>
		/// このプレイヤーで再生している全Vfxをリスト形式で取得する
		/// </summary>
		/// <returns>リスト形式のVfx</returns>
		public List<VfxBase> GetAllVfxAsList() {
			// The current child comes first, then pending children in play order; nested players
			// are not expanded.
			List<VfxBase> vfxList = new List<VfxBase>();

			//再生中のVFXを取得
			if (_currentVfx != null)
				vfxList.Add(_currentVfx);

			//配列に入っているVFXを取得
			vfxList.AddRange(_vfxQueue);

			return vfxList;
		}

		/// <summary>
		/// このプレイヤーで再生している現在のVfxをリスト形式で取得する
		/// </summary>
		/// <returns>リスト形式のVfx</returns>
		public List<VfxBase> GetCurrentVfxAsList() {
			List<VfxBase> vfxList = new List<VfxBase>();

			//再生中のVFXを取得
			if (_currentVfx != null)
				vfxList.Add(_currentVfx);

			return vfxList;
		}

		/// <summary>
		/// Drops the current and the pending children without calling Cancel on them.
		/// </summary>
		public void Clear() {
			_currentVfx = null;
			_vfxQueue.Clear();
		}

		#endregion Method
	}
}
