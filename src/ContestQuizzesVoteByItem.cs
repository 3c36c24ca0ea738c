/*
 * A vote-count picker shown inside a dialog. Init stores the contest entry and the player, takes
 * the allowed range from the entry's minimum and maximum vote counts, and draws the labels and the
 * slider. The plus, minus and max buttons, the slider, and long presses tracked in Update all
 * change _buyNum. Each of these keeps _buyNum within that range, and the paths that increase it
 * also compare it with the number of vote items held, as reported by ContestQuizzesManager. After
 * a change, _UpdateBuyNumDisplays refreshes the labels and button states, and
 * _UpdateBuySliderDisplays moves the slider without acting on its own change. clickBuy passes the
 * chosen count to the manager's vote call.
 */
using UnityEngine;
using System;

public class ContestQuizzesVoteByItem : MonoBehaviour
{
    [SerializeField] private UILabel _labelBtnMax;
    
    [SerializeField] private UIButton _buttonPlus;
    [SerializeField] private UIButton _buttonMinus;
    [SerializeField] private UIButton _buttonMax;

    [SerializeField] private UISlider m_SelectNumSlider;

    /// <summary>
    /// Seconds a plus or minus button must stay held before Update applies one repeated step. The
    /// timer restarts after each step, so with 0.4 a press held for 1.2 seconds steps three times.
    /// </summary>
    [SerializeField] private float PRESS_TIME_FOR_CHANGE_NUM = 0.4f;

    [SerializeField]
    private UILabel _labelPlayerName;

    [SerializeField]
    private UILabel _labelRate;

    [SerializeField]
    private UILabel _labelTradeProgress;

    [SerializeField]
    private UILabel _labelTradeNumTotalProgress;
    
    /// <summary>
    /// Currently selected vote count. Init sets it to the entry's minimum, and clickBuy submits it.
    /// </summary>
    private int _buyNum = 1;

    private ContestQuizzesPlayerInfo _info;
    private ContestQuizzesItemInfo _rootInfo;
    /// <summary>
    /// Set by Update once a held press has stepped the count, so the release handler knows not to
    /// add or remove one more.
    /// </summary>
    private bool _isChangedNum = false;

    private bool _isPressingPlusBtn = false;
    private bool _isPressingMinusBtn = false;

    private float _timePressingPlusBtn;
    private float _timePressingMinusBtn;
    /// <summary>
    /// Seconds since the current press began, shared by both buttons. It grows the step size in
    /// Update and is reset on every press and release.
    /// </summary>
    private float _totalTimePressed;

    public UITexture texSkin;

    /// <summary>
    /// Cleared while _UpdateBuySliderDisplays writes the slider value, so OnBtnSlider returns early
    /// if that write invokes it.
    /// </summary>
    bool _isRespondSliderEvent = true;
    private int _ableBuyMinNum;
    private int _ableBuyMaxNum;
    /// <summary>
    /// Width of the allowed range (maximum minus minimum), used to map the 0..1 slider value to an
    /// offset from the minimum.
    /// </summary>
    private int _ableBuyNum;

    [SerializeField] private UITexture itemIcon;
    [SerializeField] private UILabel itemNumLabel;

    [SerializeField] private Wizard.PurchaseRewardItem rewardItem = null;

    /// <summary>
    /// Called from the dialog's confirm delegate. It submits whatever count the controls hold at
    /// that moment.
    /// </summary>
    public void clickBuy()
    {
        ContestQuizzesManager.GetInstance().voteFun(_rootInfo, _info, _buyNum);
    }

    /// <summary>
    /// Must run before any input, because every handler reads the range fields and references set
    /// here. Example: minimum 1 and maximum 100 give _ableBuyNum 99 and a starting count of 1. The
    /// press and click delegates are assigned, not added, so calling Init again replaces the
    /// earlier handlers rather than stacking them.
    /// </summary>
    public void Init( ContestQuizzesItemInfo rootInfo, ContestQuizzesPlayerInfo info, GameObject cardObj = null )
    {
        _rootInfo = rootInfo;
        _info = info;
        texSkin.mainTexture = _info.getIconTexture();
        _ableBuyMinNum = rootInfo.minVoteNum;
        _ableBuyMaxNum = rootInfo.maxVoteNum;
        _ableBuyNum = _ableBuyMaxNum - _ableBuyMinNum;
        _buyNum = _ableBuyMinNum;
        _InitBuyMeansDisplasys();
        _UpdateBuyNumDisplays();
        _UpdateBuySliderDisplays();
        

        UIEventListener.Get(_buttonPlus.gameObject).onPress = OnPressToPlusBtn;
        UIEventListener.Get(_buttonMinus.gameObject).onPress = OnPressToMinusBtn;
        UIEventListener.Get(_buttonMax.gameObject).onClick = OnBtnMax;
        // When the player carries reward info, the reward widget takes the place of the player
        // icon. Otherwise the icon shows and the reward widget is hidden.
        if (info.rewardInfo != null)
        {
            texSkin.gameObject.SetActive( false );
            setReward( info.rewardInfo, cardObj );
        }
        else
        {
            texSkin.gameObject.SetActive( true );
            rewardItem.gameObject.SetActive( false );
        }
        itemIcon.mainTexture = ContestQuizzesManager.GetInstance().getVoteItemTex();
        // Shows how many vote items the player holds, using that count as the argument of the
        // system text.
        itemNumLabel.text = Wizard.Data.SystemText.Get("Nt_ContestQuizzes_009", new string[] { ContestQuizzesManager.GetInstance().getVoteItemNum().ToString() } );
    }

    /// <summary>
    /// For reward type 5, the supplied card object is cloned and the clone's number is hidden
    /// before it goes to the reward widget, so the caller's object is not changed. Other types are
    /// set up without a card. The widget's item count is then hidden and the widget shown.
    /// </summary>
    public void setReward( Wizard.PurchaseRewardInfo rewardInfo, GameObject cardObj )
    {
        if ( rewardInfo.RewardInfoList[0].Type == 5 )
        {
            if ( cardObj != null )
            {
                GameObject _cardObj = UnityEngine.Object.Instantiate( cardObj );
                if ( _cardObj != null )
                {
                    Wizard.CardListTemplate card = _cardObj.GetComponent<Wizard.CardListTemplate>();
                    if ( card != null )
                    {
                        card.HideNum();
                    }
                }
                rewardItem.SetUserGoods( rewardInfo, false, _cardObj );
            }
        }
        else
        {
            rewardItem.SetUserGoods( rewardInfo, false );
        }

        rewardItem.ItemNumVisible( false );
        rewardItem.gameObject.SetActive( true );
    }

    /// <summary>
    /// Inits the buy means displasys.
    /// </summary>
    private void _InitBuyMeansDisplasys()
    {
        _labelPlayerName.text = _info.playerName;
        _labelRate.text = _info.rate.ToString();
    }

    #region event
    /// <summary>
    /// Raises the press to plus button event.
    /// </summary>
    private void OnPressToPlusBtn(GameObject go, bool state)
    {
        _isPressingPlusBtn = state;
        if (!state)
        {
            if (!_isChangedNum && !_isPressingMinusBtn)
            {
                PlusBuyNum();
            }
        }
        else
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
        }
        _timePressingPlusBtn = 0;
        _totalTimePressed = 0;
        _isChangedNum = false;
    }

    /// <summary>
    /// Raises the press to minus button event.
    /// </summary>
    private void OnPressToMinusBtn(GameObject go, bool state)
    {
        _isPressingMinusBtn = state;
        if (!state)
        {
            if (!_isChangedNum && !_isPressingPlusBtn)
            {
                MinusBuyNum();
            }

        }
        else
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
        }
        _timePressingMinusBtn = 0;
        _totalTimePressed = 0;
        _isChangedNum = false;
    }

    /// <summary>
    /// Raises the slider event.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnBtnSlider(float value)
    {
        if ( !_isRespondSliderEvent )
        {
            return;
        }

        int offset = Mathf.RoundToInt( value * _ableBuyNum );

        if (offset < 1)
        {
            _buyNum = _ableBuyMinNum;
        }
        else if (offset > _ableBuyNum)
        {
            _buyNum = _ableBuyMaxNum;
        }
        else
        {
            _buyNum = offset + _ableBuyMinNum;
        }

        // Caps the count at the held item count and moves the slider back to match, so the handle
        // cannot rest past what the player can spend.
        if ( _buyNum > ContestQuizzesManager.GetInstance().getVoteItemNum() )
        {
            _buyNum = ContestQuizzesManager.GetInstance().getVoteItemNum(); 
            _UpdateBuySliderDisplays();
        }

        _UpdateBuyNumDisplays();
    }

    /// <summary>
    /// Raises the max button event.
    /// </summary>
    public void OnBtnMax(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
        _buyNum = Math.Min( _ableBuyMaxNum, ContestQuizzesManager.GetInstance().getVoteItemNum() );
        _UpdateBuyNumDisplays();
        _UpdateBuySliderDisplays();
    }
    #endregion event

    #region func
    /// <summary>
    /// Drives press-and-hold repeat, and does nothing while both buttons are down. Each time the
    /// held button's timer passes PRESS_TIME_FOR_CHANGE_NUM, the timer resets and the count changes
    /// by 10 times the total seconds held, rounded up and clamped to 1..25. Example: the first step
    /// at about 0.4 s is 10, a step at 1.2 s is 20, and past 24 s every step is 250.
    /// </summary>
    void Update()
    {
        if (_isPressingPlusBtn)
        {
            if (_isPressingMinusBtn)
            {
                return;
            }


            _timePressingPlusBtn += Time.deltaTime;
            _totalTimePressed += Time.deltaTime;

            if (_timePressingPlusBtn >= PRESS_TIME_FOR_CHANGE_NUM)
            {
                _timePressingPlusBtn = 0f;
                _isChangedNum = true;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BAR_SLIDE);

                int addValue = 10 * Mathf.Clamp( Mathf.CeilToInt(_totalTimePressed), 1, 25 );
                // Shrinks the step so the count lands exactly on the held item count. PlusBuyNum
                // separately caps it at the range maximum.
                if ( _buyNum + addValue > ContestQuizzesManager.GetInstance().getVoteItemNum() )
                {
                    addValue = ContestQuizzesManager.GetInstance().getVoteItemNum()- _buyNum;
                }
                PlusBuyNum( addValue );
            }
        }
        else if (_isPressingMinusBtn)
        {
            if ( _isPressingPlusBtn )
            {
                return;
            }


            _timePressingMinusBtn += Time.deltaTime;
            _totalTimePressed    += Time.deltaTime;

            if (_timePressingMinusBtn >= PRESS_TIME_FOR_CHANGE_NUM)
            {
                _timePressingMinusBtn = 0f;
                _isChangedNum = true;
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BAR_SLIDE);

                // The decreasing step is limited only by the range minimum, which MinusBuyNum
                // enforces.
                MinusBuyNum(10 * Mathf.Clamp(Mathf.CeilToInt(_totalTimePressed), 1, 25));
            }
        }
    }

    /// <summary>
    /// Sets the buy amount.
    /// </summary>
    private void PlusBuyNum( int value = 1 )
    {
        if( _buyNum < _ableBuyMaxNum && _buyNum < ContestQuizzesManager.GetInstance().getVoteItemNum() )
        {
            _buyNum = (_buyNum + value > _ableBuyMaxNum) ? _ableBuyMaxNum : _buyNum + value;
            _UpdateBuyNumDisplays();
            _UpdateBuySliderDisplays();
        }
    }

    /// <summary>
    /// Sets the buy amount.
    /// </summary>
    private void MinusBuyNum(int value = 1)
    {
        if (_buyNum > _ableBuyMinNum)
        {
            _buyNum = (_buyNum - value < _ableBuyMinNum) ? _ableBuyMinNum : _buyNum - value;
            _UpdateBuyNumDisplays();
            _UpdateBuySliderDisplays();
        }
    }

    /// <summary>
    /// Sets the enable plus button.
    /// </summary>
    /// <param name="isEnable">If set to <c>true</c> is enable.</param>
    private void SetEnablePlusBtn(bool _isEnable)
    {
        _buttonPlus.isEnabled = _isEnable;
        if (!_isEnable)
        {
            _isPressingPlusBtn = false;
            _timePressingPlusBtn = 0f;
            _totalTimePressed = 0f;
            _isChangedNum = false;
        }
    }

    /// <summary>
    /// Sets the enable minus button.
    /// </summary>
    /// <param name="isEnable">If set to <c>true</c> is enable.</param>
    private void SetEnableMinusBtn(bool _isEnable)
    {
        _buttonMinus.isEnabled = _isEnable;
        if (!_isEnable)
        {
            _isPressingMinusBtn = false;
            _timePressingMinusBtn = 0f;
            _totalTimePressed = 0f;
            _isChangedNum = false;
        }
    }

    /// <summary>
    /// Updates the buy amount and price labels.
    /// </summary>
    private void _UpdateBuyNumDisplays()
    {
        _labelTradeProgress.text = _ableBuyMinNum + "-" + _ableBuyMaxNum;
        _labelTradeNumTotalProgress.text = _buyNum.ToString();

        int voteNum = ContestQuizzesManager.GetInstance().getVoteItemNum();

        if ( _buyNum >= _ableBuyMaxNum || _buyNum > voteNum || _rootInfo.minVoteNum > voteNum )
        {
            SetEnablePlusBtn( false );
            _buttonMax.isEnabled = false;
        }
        else
        {
            SetEnablePlusBtn( true );
            _buttonMax.isEnabled = true;
        }

        if (_buyNum <= _ableBuyMinNum)
        {
            SetEnableMinusBtn(false);
        }
        else
        {
            SetEnableMinusBtn(true);
        }

        // Runs after the max button's enabled state may have changed, so its label style follows
        // that state.
        Wizard.ShopCommonUtility.SetButtonLabelStyle( _buttonMax, _labelBtnMax );
    }

    /// <summary>
    /// Updates the buy amount and price slider.
    /// </summary>
    private void _UpdateBuySliderDisplays()
    {
        _isRespondSliderEvent = false;

        int calcNum = _buyNum - _ableBuyMinNum;
        if (calcNum < 1)
        {
            calcNum = 0;
        }

        int divisor = _ableBuyMaxNum - _ableBuyMinNum;
        if (divisor < 1)
        {
            divisor = 1;
        }

        m_SelectNumSlider.value = (float)calcNum / (float)divisor;

        _isRespondSliderEvent = true;
    }

    private string GetNumberForChs( int num )
    {
        int intMM = 10000000;
        int intM = 10000;

        string retStr = "";

        if ( num >= intMM )
        {
            retStr += ( num / intMM ) + Wizard.Data.SystemText.Get( "Nt_Shop_020" );
        }

        if ( ( num % intMM ) / intM > 0 )
        {
            retStr += ( ( num % intMM ) / intM ) + Wizard.Data.SystemText.Get( "Nt_Shop_019" );
        }

        //万が零で終わるならば区切りは「０・・・」の始まりなので、足さない
        if ( ( num % intM ) > 0 && num >= intM )
        {
            retStr += ( num % intM ).ToString( "D4" );
        }
        else if ( ( num % intM ) > 0 )
        {
            retStr += ( num % intM );
        }

        return retStr;
    }
    #endregion func
}
