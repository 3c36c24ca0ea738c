/*
 * Variant of the lottery treasure box for the W chance lottery; it overrides every update step of
 * LotteryTreasureBox. It adds a NotAchieved state with its own status text and shows the info
 * label only before the player applies. It keeps the closed box sprite in every state except
 * Received. It greys out the whole box object through UIManager.SetObjectToGrey instead of tinting
 * single widgets.
 */
using Cute;
using static Cute.Toolbox;
using UnityEngine;

namespace Wizard.Lottery
{
	/// <summary>
	/// Wチャンスくじの宝箱
	/// 通常くじより、複雑化してきたため、Layout用スクリプトに分けた。
	/// </summary>
	public class LotteryWChanceTreasureBox : LotteryTreasureBox
	{
		/// <summary>
		/// 選択済みの際に非アクティブカラーにするもの
		/// </summary>
		[SerializeField]
		private GameObject _parentTreasureObj = null;

		/// <summary>
		/// 状態を示す文章の表示を更新する
		/// </summary>
		protected override void UpdateInfoLabel()
		{
			// This is the opposite rule to the base class: the info label is shown only for
			// Unapplied and is hidden for every other state.
			if (_lotteryRewardData.state == LotteryRewardData.eLotteryRewardState.Unapplied)
			{
				this._labelInfoText.gameObject.SetActive(true);
			}
			else
			{
				this._labelInfoText.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// ステータス部分の描画を更新する
		/// </summary>
		protected override void UpdateStatusText()
		{
			// Unlike the base class, Unapplied leaves the status empty, and a received special
			// prize still shows the received text.
			switch (_lotteryRewardData.state)
			{
				//未応募の場合
				case LotteryRewardData.eLotteryRewardState.Unapplied:
					{
						//このタイミングで使うことは無い
						this._labelStatus.text = string.Empty;
						break;
					}
				//抽選中の場合
				case LotteryRewardData.eLotteryRewardState.Applied:
					{
						this._labelStatus.text = Data.SystemText.Get("Mission_0053");
						break;
					}
				//結果待ちの場合
				case LotteryRewardData.eLotteryRewardState.WaitResult:
					{
						this._labelStatus.text = Data.SystemText.Get("Mission_0052");
						break;
					}
				//選択していない場合
				case LotteryRewardData.eLotteryRewardState.NotReceived:
					{
						this._labelStatus.text = string.Empty;
						break;
					}
				//賞品を獲得して内場合 
				case LotteryRewardData.eLotteryRewardState.Received:
					{						
						//獲得済みだったら表示する。
						this._labelStatus.text = Data.SystemText.Get("Mission_0054");

						break;
					}
				//外れの場合
				case LotteryRewardData.eLotteryRewardState.NotAchieved:
					{
						this._labelStatus.text = Data.SystemText.Get("Mission_0059");
						break;
					}
				//データがおかしい場合
				default:
					{
						this._labelStatus.text = string.Empty;
						break;
					}
			}
		}

		/// <summary>
		/// 賞品報酬部分の表示をする
		/// </summary>
		protected override void UpdateRewardImage()
		{
			// Received loads a texture as in the base class and hides the touch prompt. Every
			// other state, including Unapplied, Applied, WaitResult and NotAchieved, shows the
			// closed box sprite with the count and the texture hidden.
			string tmpTextureName = string.Empty;

			//獲得したアイテムがある場合
			if (_lotteryRewardData.state == LotteryRewardData.eLotteryRewardState.Received)
			{
				//特別賞品の場合
				if (_lotteryRewardData.IsSpecial)
				{
					const string SPECIAL_PRIZE_IMAGE_NAME = "thumbnail_lottery";

					//LotteryFolderから引っ張ってくる
					tmpTextureName = Cute.Toolbox.ResourcesManager.GetAssetTypePath(SPECIAL_PRIZE_IMAGE_NAME,  Cute.ResourcesManager.AssetLoadPathType.Lottery);

					//数値は不要のため非表示
					this._labelRewardNum.gameObject.SetActive(false);
				}
				else
				{
					// As in the base class, only the first got reward is shown; an empty list
					// leaves the path empty and the count label untouched.
					if (_lotteryRewardData.NormalGotRewardList.Count > 0)
					{
						//賞品の画像を文字列として作成
						tmpTextureName = _lotteryRewardData.NormalGotRewardList[0].TextureName;

						//LotteryTreasureBoxと同様の取得
						tmpTextureName = Cute.Toolbox.ResourcesManager.GetAssetTypePath(tmpTextureName, Cute.ResourcesManager.AssetLoadPathType.Item);

						//数値を表示する。
						this._labelRewardNum.gameObject.SetActive(true);

						//数値を入れる
						this._labelRewardNum.text = _lotteryRewardData.NormalGotRewardList[0].RewardGotNum.ToString();
					}
				}

				//テクスチャの設定
				this.SetTextureRewardImage(tmpTextureName);

				//表示する必要のないものをOFF
				this._labelTreasureTouch.gameObject.SetActive(false);
			}
			else
			{
				//表示する必要のないものをOFF
				this._textureRewardImage.gameObject.SetActive(false);
				this._labelRewardNum.gameObject.SetActive(false);

				//宝箱画像ONにする
				this._spriteTreasureImage.gameObject.SetActive(true);

				// The touch prompt is shown only for a box still waiting to be picked; NotAchieved
				// and the waiting states hide it.
				if (_lotteryRewardData.state == LotteryRewardData.eLotteryRewardState.NotReceived)
				{
					//クリックを示すテキストを取得してセット
					this._labelTreasureTouch.gameObject.SetActive(true);
					this._labelTreasureTouch.text = this.GetTouchText();
				}
				else
				{
					//外れの時
					this._labelTreasureTouch.gameObject.SetActive(false);
				}				
			}
		}

		/// <summary>
		/// 特定の項目ごとに非アクティブカラーに変化させる
		/// </summary>
		protected override void UpdateNonActiveColor()
		{
			// Applied, WaitResult, NotAchieved and received normal prizes are greyed, while
			// Unapplied, NotReceived and a received special prize stay active. For Unapplied,
			// Applied and WaitResult this is the reverse of the base class. An unlisted state
			// leaves the grey state as it was and only clears the status text.
			switch (_lotteryRewardData.state)
			{
				//特賞ボックスが選択した特賞でなければ非アクティブ
				case LotteryRewardData.eLotteryRewardState.Received:
					{
						//特別賞品の場合
						if (_lotteryRewardData.IsSpecial)
						{
							SetNonActiveColor(false);
						}
						else
						{
							//獲得してたら非アクティブ
							SetNonActiveColor(true);  
						}
						break;
					}
				//応募完了もアクティブカラー
				case LotteryRewardData.eLotteryRewardState.Applied:
				//結果待ちもアクティブカラー
				case LotteryRewardData.eLotteryRewardState.WaitResult:
				//外れの場合も当然下記のようになる
				case LotteryRewardData.eLotteryRewardState.NotAchieved:
				{
					SetNonActiveColor(true);
					break;
				}
				//未応募でもタッチゾーン見せるため特賞全体は下記のように処理
				case LotteryRewardData.eLotteryRewardState.Unapplied:
				//タッチして選択する前は最初はアクティブカラー
				case LotteryRewardData.eLotteryRewardState.NotReceived:
				{
					SetNonActiveColor(false);
					break;
				}
				//データに異常がある場合
				default:
				{
					this._labelStatus.text = string.Empty;
					break;
				}
			}
		}

		/// <summary>
		/// 非アクティブカラーに変化させる
		/// </summary>
		protected override void SetNonActiveColor(bool isNonActive)
		{
			// Greys or restores everything under _parentTreasureObj at once, so the per-widget
			// colours of the base class are not applied.
			UIManager.SetObjectToGrey(_parentTreasureObj, isNonActive);
		}
	}
}
