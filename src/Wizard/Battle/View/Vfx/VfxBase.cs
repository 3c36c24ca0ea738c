using System.Collections.Generic;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// Base vfx. It does nothing and IsEnd stays false until a subclass sets it.
	/// </summary>
	public class VfxBase
	{
		/// <summary>
		/// このVfxの実行が終了したのかどうかをしめすフラグ。
		/// </summary>
		public virtual bool IsEnd { get; protected set; }

		/// <summary>
		/// Vfxの毎フレーム実行を行う。将来エフェクトの更新をする場合に使用。
		/// </summary>
		/// <remarks>1フレームに1回しか実行されない</remarks>
		/// <param name="dt">1フレームの経過時間。Update() の引数と同等のもの。</param>
		/// <param name="effectVfxList">VFXで追加したエフェクトを格納するリスト</param>
		public virtual void Update(float dt, List<IEffectVfx> effectVfxList)
		{
		}

		/// <summary>演出開始</summary>
		/// <remarks>IsVfxNonEmpty()==trueで、再生時間を持つものに関しては再生中フラグを設定する</remarks>
		public virtual void Play()
		{
		}

		/// <summary>
		/// 再生中のVFXを強制中断し終了させる。
		/// 終了時の必要な演出がある場合はそれを再生するVFXを返す。
		/// </summary>
		/// <remarks>重ねがけで実行された場合の挙動は未定義</remarks>
		public virtual VfxBase Cancel()
		{
			// By default cancel has no special ending and hands back this same vfx.
			return this;
		}

		public virtual bool IsVfxNonEmpty()
		{
			return true;
		}

		/// <summary>登録されているVFX名を返す</summary>
		/// <remarks>デバッグ用</remarks>
		public virtual List<string> GetVfxNames()
		{
			// Returns null, not an empty list.
			return null;
		}
	}
}
