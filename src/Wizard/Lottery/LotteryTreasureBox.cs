/*
 * Renders one treasure box of a regular lottery from a LotteryRewardData. A box has an info label,
 * a status text, either the closed box sprite or a reward texture with a count, and active or
 * greyed colours. SetData binds the click callback and the info text, then hands off to
 * UpdateData, which stores the data and reruns the four virtual update steps in a fixed order;
 * UpdateData alone refreshes a box that is already bound. Every step branches on the stored state,
 * so UpdateData must have run before any of them. Subclasses override the steps to change the
 * layout per state.
 */
using Cute;
using UnityEngine;

namespace Wizard.Lottery
{
	/// <summary>
	/// 通常くじの宝箱
	/// </summary>
	public class LotteryTreasureBox : MonoBehaviour
	{
		/// <summary>
		/// 状態を示す文章の表示場所
		/// </summary>
		[SerializeField]
		protected UILabel _labelInfoText = null;
		/// <summary>
		/// 待機、未応募などの文字ラベル
		/// </summary>
		[SerializeField]
		protected UILabel _labelStatus = null;
		/// <summary>
		/// 枚数の表示
		/// </summary>
		[SerializeField]
		protected UILabel _labelRewardNum = null;
		/// <summary>
		/// 獲得した際のくじ情報・宝箱などの表示画像
		/// </summary>
		[SerializeField]
		protected UITexture _textureRewardImage = null;
		/// <summary>
		/// 宝箱の表面の画像
		/// </summary>
		[SerializeField]
		protected UISprite _spriteTreasureImage = null;
		/// <summary>
		/// 宝箱を選択する際のテキスト
		/// </summary>
		[SerializeField]
		protected UILabel _labelTreasureTouch = null;

		/// <summary>
		/// Set only by UpdateData; every update step reads its state, its IsSpecial flag and its
		/// reward list.
		/// </summary>
		protected LotteryRewardData _lotteryRewardData;

		public LotteryRewardData LotteryRewardData
		{
			get
			{
				return this._lotteryRewardData;
			}
		}

		/// <summary>
		/// Tints that SetNonActiveColor applies to the reward texture and the count label when the
		/// box is shown as inactive.
		/// </summary>
		private static readonly Color COLOR_NON_ACTIVE_REWARD_IMAGE = new Color32(65, 65, 65, 255);
		private static readonly Color COLOR_NON_ACTIVE_NUM_TEXT = new Color32(100, 100, 100, 255);

		/// <summary>
		/// 新規でデータを入れる場合の初期化処理
		/// </summary>
		/// <param name="rewardData">表示するくじ賞品報酬データ</param>
		/// <param name="infoText">くじ情報を示すラベルのテキスト</param>
		/// <param name="onClickEvent">クリック時のイベント</param>
		public void SetData(LotteryRewardData rewardData, string infoText, System.Action onClickEvent = null)
		{
			// The info text is set here even though UpdateInfoLabel may then hide the label for
			// the NotReceived state.
			this._labelInfoText.text = infoText;

			// The listener's onClick is replaced rather than added to, so a box reused with new
			// data does not keep firing the previous callback.
			UIEventListener.Get(this.gameObject).onClick = null;
			UIEventListener.Get(this.gameObject).onClick = (tmpGameObject) =>
			{
				onClickEvent.Call();
			};

			this.UpdateData(rewardData);
		}

		/// <summary>
		/// 既にデータを入れて、情報を更新する場合はこちらを使う
		/// 主にリロード時
		/// </summary>
		/// <param name="rewardData">表示するくじ賞品報酬データ</param>
		public void UpdateData(LotteryRewardData rewardData)
		{
			this._lotteryRewardData = rewardData;

			//それぞれの情報を更新
			this.UpdateInfoLabel();
			this.UpdateStatusText();
			this.UpdateRewardImage();
			this.UpdateNonActiveColor();
		}

		/// <summary>
		/// 状態を示す文章の表示を更新する
		/// </summary>
		protected virtual void UpdateInfoLabel()
		{
			// The info label is hidden only for NotReceived; every other state, including unlisted
			// ones, shows it.
			if (_lotteryRewardData.state == LotteryRewardData.eLotteryRewardState.NotReceived)
			{
				this._labelInfoText.gameObject.SetActive(false);
			}
			else
			{
				this._labelInfoText.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// ステータス部分の描画を更新する
		/// </summary>
		protected virtual void UpdateStatusText()
		{
			// Maps each state to a system text. NotReceived, a special Received prize and any
			// unlisted state leave the status empty; this base class has no NotAchieved case, so
			// that state also falls to default.
			switch (_lotteryRewardData.state)
			{
				//未応募の場合
				case LotteryRewardData.eLotteryRewardState.Unapplied:
					{
						this._labelStatus.text = Data.SystemText.Get("Mission_0051");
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
						//特別賞品の場合
						if (_lotteryRewardData.IsSpecial)
						{
							//表示するものがないので空にしておく。
							this._labelStatus.text = string.Empty;
						}
						else
						{
							//獲得済みだったら表示する。
							this._labelStatus.text = Data.SystemText.Get("Mission_0054");
						}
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
		/// 賞品報酬部分の表示をする描画を更新する
		/// </summary>
		protected virtual void UpdateRewardImage()
		{
			// There are three outcomes. NotReceived shows the closed box with the touch prompt and
			// no texture. Received loads either the special-prize thumbnail or the first got
			// reward's item texture. Every other state loads the blank thumbnail. Only the last
			// two go through SetTextureRewardImage, which hides the box sprite.
			string tmpTextureName = string.Empty;

			//選択していない宝箱
			if (_lotteryRewardData.state == LotteryRewardData.eLotteryRewardState.NotReceived)
			{
				//表示する必要のないものをOFF
				this._labelRewardNum.gameObject.SetActive(false);
				this._textureRewardImage.gameObject.SetActive(false);

				//宝箱画像をON
				this._spriteTreasureImage.gameObject.SetActive(true);

				//クリックを示すテキストを取得してセット
				this._labelTreasureTouch.text = this.GetTouchText();
			}
			//獲得したアイテムがある場合
			else if (_lotteryRewardData.state == LotteryRewardData.eLotteryRewardState.Received)
			{
				//特別賞品の場合
				if (_lotteryRewardData.IsSpecial)
				{
					//特別賞品の画像
					const string SPECIAL_PRIZE_IMAGE_NAME = "thumbnail_lottery";

					//LotteryFolderから引っ張ってくる
					tmpTextureName = Cute.Toolbox.ResourcesManager.GetAssetTypePath(SPECIAL_PRIZE_IMAGE_NAME,  Cute.ResourcesManager.AssetLoadPathType.Lottery);

					//数値は不要のため非表示
					this._labelRewardNum.gameObject.SetActive(false);
				}
				else
				{
					// Only the first entry of NormalGotRewardList is shown, with its RewardGotNum
					// as the count; for example, a first entry of 3 items displays 3. With an
					// empty list no path is built and the count label keeps its earlier
					// visibility.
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

				this.SetTextureRewardImage(tmpTextureName);
			}
			else
			{
				//データがおかしかった時もブランクデータを表示する
				//空の画像を作成して
				const string BLANK_IMAGE_NAME = "thumbnail_blank";

				//LotteryFolderから引っ張ってくる
				tmpTextureName = Cute.Toolbox.ResourcesManager.GetAssetTypePath(BLANK_IMAGE_NAME,  Cute.ResourcesManager.AssetLoadPathType.Lottery);

				//数値は不要のため非表示
				this._labelRewardNum.gameObject.SetActive(false); 

				this.SetTextureRewardImage(tmpTextureName);
			}
		}

		/// <summary>
		/// Returns the same touch prompt text whatever the state; the subclass reuses it for the
		/// NotReceived box.
		/// </summary>
		protected string GetTouchText()
		{
			string touchText = string.Empty;


			//unapplied系もテキストは一緒
			touchText = Data.SystemText.Get("Common_0146");

			return touchText;
		}

		/// <summary>
		/// Switches the box from the sprite view to the texture view and loads the image
		/// synchronously. The as-cast leaves mainTexture null if the loaded object is not a
		/// Texture.
		/// </summary>
		protected void SetTextureRewardImage(string imagePath)
		{
			//賞品の画像を表示
			this._textureRewardImage.gameObject.SetActive(true);
			//宝箱の画像を非表示
			this._spriteTreasureImage.gameObject.SetActive(false);

			//画像をテクスチャに設定する
			this._textureRewardImage.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(imagePath, tryFetchIfCanbeIgnored: true) as Texture;
		}

		/// <summary>
		/// 特定の項目ごとに非アクティブカラーに変化させる
		/// </summary>
		protected virtual void UpdateNonActiveColor()
		{
			// Greys out Unapplied boxes and received normal prizes. A received special prize,
			// Applied, WaitResult and NotReceived stay in active colours. An unlisted state
			// changes no colour and only clears the status text.
			switch (_lotteryRewardData.state)
			{
				//応募手前
				case LotteryRewardData.eLotteryRewardState.Unapplied:
					{
						SetNonActiveColor(true);
						break;
					}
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
		protected virtual void SetNonActiveColor(bool isNonActive)
		{
			//非アクティブ時
			if (isNonActive)
			{
				// When inactive, the texture and the count take the grey tints above and the
				// status label turns cream; when active, the texture returns to white and both
				// labels return to the normal label colour.
				_textureRewardImage.color = COLOR_NON_ACTIVE_REWARD_IMAGE;
				_labelRewardNum.color = COLOR_NON_ACTIVE_NUM_TEXT;
				_labelStatus.color = LabelDefine.TEXT_COLOR_CREAM;
			}
			else
			{
				_textureRewardImage.color = Color.white;
				_labelRewardNum.color = LabelDefine.TEXT_COLOR_NORMAL;
				_labelStatus.color = LabelDefine.TEXT_COLOR_NORMAL;
			}
		}
	}
}
