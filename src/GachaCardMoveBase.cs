/*
 * Cycles one character's gacha cards in a looping animation. Each card is reset off to the left,
 * faded in and slid inward, held, then tossed away with a random position, rotation and scale
 * before the next card starts. Which cards play comes from a 2D table: the row is the selected
 * gacha, and the entries are 1-based indices into the card list, with 0 ending the row. setCards
 * must run first to supply the list and table. setCardIndex switches rows by stopping, hiding
 * everything and letting Update restart the loop after one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//共通クラス
public class GachaCardMoveBase : MonoBehaviour  {
	//カードのスケール
	private const int CARD_SCALE = 100;
	//カードのスケール変更
	private const int TWEEN_CARD_SCALE_MIN = 60;
	private const int TWEEN_CARD_SCALE_MAX = 90;
	//カードのポジション
	private readonly Vector3 CARD_POSITION = new Vector3(-900 ,-10 ,-200);
	
	//このキャラのカード
	private IList<UIBase_CardManager.CardObjData> Cards ;
	
	//選択したのがどこかだいたいわかる
	private int nowSelGachaIndex = 0;
	//配列風
	private int nowCardIndex = 0;
	
	//並びのカードインデックス
	private int[,] cardIndexList ;
	
	//次のカード
	private bool nextMove = false;
	private float nextMoveTimer = 0;
	
	//止まる
	private bool stop = false;
	
	/// <summary>
	/// Counts down the delay armed by setCardIndex, then restarts the loop, clearing stop first so
	/// the new coroutine isn't cancelled at its first check.
	/// </summary>
	void Update(){
		if(nextMove){
			nextMoveTimer -= Time.deltaTime;
			if(nextMoveTimer <= 0){
				nextMove = false;
				nextMoveTimer = 0;
				stop = false;
				StartCoroutine(AssetBundleLoadAllStart());
			}
		}
	}

	/// <summary>
	/// オブジェクトのセット
	/// </summary>
	/// <param name="card">このキャラクターのカード</param>
	/// <param name="cardList">このガチャのカードリスト</param>
	public void setCards(IList<UIBase_CardManager.CardObjData> card ,int[,] cardList){
		
		//カードリストをセット
		cardIndexList = cardList;

		Cards = card ;
		nowCardIndex = 0 ;
		stop = false;
		// Plays the currently selected row from its first entry; nowSelGachaIndex is 0 unless
		// setCardIndex ran earlier.
		StartCoroutine(AssetBundleLoadAllStart());
	}
	
	//根本
	public void setCardIndex(int card){
		//選択したガチャをセット
		nowSelGachaIndex = card;

		//止めて
		stopMove();
		
		//カードを消して
		offCards();
		// Rewinds so the new row plays from its first card once nextMoveTimer runs out in Update.
		nowCardIndex = 0;
		
		//次へ
		nextMove = true;
		nextMoveTimer = 1.0f;
	}
	
	/// <summary>
	/// 各画像を一枚ずつ取って来て、表示、しばらくして非表示にします。それをひたすらループします。
	/// </summary>
	IEnumerator AssetBundleLoadAllStart()
	{
		if(stop) yield break;
		// Table entries are 1-based, so an entry of 3 selects Cards[2].
		int cardObjIndex =  cardIndexList[nowSelGachaIndex,nowCardIndex] - 1;
		//カードを非表示にして
		TweenAlpha.Begin(Cards[cardObjIndex].CardObj, 0.0f ,0.0f);
		//アニメーション止める
		iTween.Stop(Cards[cardObjIndex].CardObj);
		// Hides every card so only the one reactivated below is visible.
		offCards();
		//アクティブにして
		Cards[cardObjIndex].CardObj.gameObject.SetActive(true);

		Cards[cardObjIndex].CardObj.transform.eulerAngles = new Vector3(0,0,0);
		Cards[cardObjIndex].CardObj.transform.localPosition = CARD_POSITION;
		float scale = CARD_SCALE ;
		Cards[cardObjIndex].CardObj.transform.localScale = new Vector3(scale,scale,1);
		// The short wait lets the reset position, scale and zero alpha apply before the fade-in
		// and move begin.
		yield return new WaitForSeconds (0.01f) ;
		
		cardObjIndex =  cardIndexList[nowSelGachaIndex,nowCardIndex] - 1;
		//カードを表示
		TweenAlpha.Begin(Cards[cardObjIndex].CardObj, 1.0f ,1.0f);
		//飛んでく
		iTween.MoveTo (Cards[cardObjIndex].CardObj, iTween.Hash("time" ,1.2f ,"x" ,-300 ,"islocal" ,true,	"easetype" ,iTween.EaseType.easeInOutExpo));
		
		yield return new WaitForSeconds (0.22f) ;
		
		if(stop) yield break;
		// The hold is split into eight 0.7-second waits so that a stop request ends the coroutine
		// within 0.7 seconds rather than after the full 5.6 seconds.
		for(int ii = 0 ; ii < 8 ; ii++){
			//一旦余韻
			yield return new WaitForSeconds (0.7f) ;
			
			if(stop) yield break;
		}
		
		cardObjIndex =  cardIndexList[nowSelGachaIndex,nowCardIndex] - 1;
		//カードをぶん投げる
		iTween.MoveTo (Cards[cardObjIndex].CardObj, iTween.Hash("time" ,0.5f ,"x" ,UnityEngine.Random.Range(-800,-1000) ,"y" ,UnityEngine.Random.Range(-250,250) ,"islocal" ,true,	"easetype" ,iTween.EaseType.easeInBack));
		iTween.RotateTo (Cards[cardObjIndex].CardObj, iTween.Hash("time" ,1.5f ,"y" ,180 ,"z" ,UnityEngine.Random.Range(30,15)));

		// Uses the integer overload, so the scale falls between 60 and 89, smaller than the 100
		// used while the card is shown.
		scale = UnityEngine.Random.Range(TWEEN_CARD_SCALE_MIN,TWEEN_CARD_SCALE_MAX);
		iTween.ScaleTo (Cards[cardObjIndex].CardObj, iTween.Hash("time" ,0.35f ,"x" ,scale ,"y" ,scale,"islocal" ,true,	"easetype" ,iTween.EaseType.easeInBack));
		
		yield return new WaitForSeconds (0.8f) ;
		
		if(stop) yield break;
		nowCardIndex ++;
		// A 0 entry marks the end of the row's cards, so the sequence wraps back to its first
		// card.
		if(cardIndexList[nowSelGachaIndex,nowCardIndex] == 0){
			nowCardIndex = 0;
		}
		// Each pass ends by starting the next pass as a fresh coroutine.
		StartCoroutine(AssetBundleLoadAllStart());
	}

	//止める
	public void stopMove(){
		// Any running pass sees this flag at its next check and exits.
		stop = true;
		//アニメーション止める
		iTween.Stop(Cards[nowCardIndex].CardObj);
		Cards[nowCardIndex].CardObj.transform.localScale = new Vector3(0,0,1);
	}
	
	//全部のカードを非表示にする
	private void offCards(){
		for(int ii = 0 ; ii < Cards.Count ;ii++){
			Cards[ii].CardObj.gameObject.SetActive(false);
			//アニメーション止める
			iTween.Stop(Cards[ii].CardObj);
		}
	}
	
	//他のキャラのバグのやつ
	public void moveStart(){
		// Only schedules a restart, one second later, once setCards has supplied the cards.
		if(Cards != null){
			Invoke("CardMoveStart" , 1.0f);
		}
	}
	private void CardMoveStart(){
		nowCardIndex = 0 ;
		stop = false;
		StartCoroutine(AssetBundleLoadAllStart());
	}
	
}
