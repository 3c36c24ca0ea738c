/*
 * Drives the quest-point part of the battle result screen: it parks and hides the quest panel,
 * then plays the points gained as a series of counting tweens whose callbacks iTween finds by name
 * on this GameObject. Each stage (base points, win bonus, bonus points, common missions, character
 * missions) rebuilds the running total from Data.QuestFinish.data by subtracting every gain not
 * yet counted. As a result, the total, the remaining points and the gauge carry on from where the
 * previous stage stopped. _questLvPrev carries the rank between updates, so a rank rise plays its
 * sound and effect once. Init, ResultSetupEnd and GetServerData must run before the stage
 * animations.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// GUIクエストのバトル結果表示
/// </summary>
public class QuestBattleResult : MonoBehaviour
{
    /// <summary>
    /// 「バトル結果表示」コントローラー
    /// </summary>
    [SerializeField]
    private BattleResultUIController _battleResultNewControl;

    /// <summary>
    /// Anchor of the quest panel: Init records its resting local position, and ResultSetupEnd parks
    /// it 2000 units left of that position.
    /// </summary>
    [Header("クエスト情報")]

    // クエストポイント「クエスト情報」
    [SerializeField]
    public GameObject _questPointInfo;

    // クエストポイント「獲得ポイントゲージ」
    [SerializeField]
    private UIGauge _questPointGaugeBar;

    // クエストポイント「獲得ポイントゲージ」のエフェクト
    [SerializeField]
    public ParticleSystem QuestPointGaugeEffect;

    // クエストポイント「ランク」出力用ラベル
    [SerializeField]
    private UILabel _questPointLabel;

    // クエストポイント「獲得ポイント」出力用ラベル
    [SerializeField]
    public UILabel _questPointAddLabel;

    // クエストポイント「ボーナスクエストポイント獲得」出力用ラベル
    [SerializeField]
    public UILabel _questBonusPointAddLabel;

    // クエストポイント「ボーナスポイント獲得タイトル」出力用ラベル
    [SerializeField]
    public UILabel _questBonusTitleLabel;

    // クエストポイント「ボーナスポイント情報」出力用ラベル
    [SerializeField]
    public UILabel _questBonusInfoLabel;

    // クエストポイント「残りポイント」出力用ラベル
    [SerializeField]
    public UILabel _questPointRestLabel;

    // クエストポイント「ミッション獲得タイトル」出力用ラベル
    [SerializeField]
    public List<UILabel> _questClearMissionTitleLabelList;

    // クエストポイント「ミッション獲得ポイント」出力用ラベル
    [SerializeField]
    public List<UILabel> _questClearMissionPointLabelList;

    // スコア表示開始までの秒数
    private const float QUEST_RESULT_LABEL_DURATION = 0.5f;

    // ポイント表示開始までのディレイ
    private const float QUEST_RESULT_LABEL_DELAY = 0.1f;

    // 獲得ポイントの移動距離
    private const float QUEST_RESULT_LABEL_MOVE_DISTANCE = 50f;

    /// <summary>
    /// クエスト全達成ボーナス確認ダイアログオリジナル
    /// </summary>
    [SerializeField]
    private QuestAllConfirmDialog _questAllConfirmDialogOriginal;

    /// <summary>
    /// Root of the win-bonus block; GetServerData hides it when the bonus is already achieved or
    /// when no win count is set.
    /// </summary>
    [SerializeField]
    private GameObject _winBonusRoot;

    /// <summary>
    /// Status text for the win bonus; only GetServerData writes it, and ResultSetupEnd does not
    /// hide it.
    /// </summary>
    [SerializeField]
    private UILabel _winBonusLabel;

    /// <summary>
    /// Title of the win bonus; ResultSetupEnd hides it, AddWinBonusQuestPoint shows it, and it
    /// fades out again when that tween completes.
    /// </summary>
    [SerializeField]
    private UILabel _winBonusTitleLabel;

    /// <summary>
    /// Shows the win bonus still to be counted; SetWinBonusQuestPoint rewrites it on every tween
    /// step.
    /// </summary>
    [SerializeField]
    private UILabel _winBonusPointLabel;

    /// <summary>
    /// 変化前のクエストランク
    /// </summary>
    private int _questLvPrev;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // フェードイン位置
        _battleResultNewControl.DefaultPosDict["QuestPointInfo"] = _questPointInfo.transform.localPosition;
    }

    /// <summary>
    /// 表示設定終了コールバック
    /// </summary>
    /// <param name="format">テキストフォーマット</param>
    public void ResultSetupEnd(Format format)
    {
        ////////////////////////
        // 表示関連

        // クエスト情報画面を左に待避させて表示
        _questPointInfo.transform.localPosition = _battleResultNewControl.DefaultPosDict["QuestPointInfo"] + Vector3.left * 2000f;
        // The panel was moved 2000 units left of the position Init recorded, so the QuestPointInfo
        // entry must exist before this method runs.
        _questPointInfo.gameObject.SetActive(true);

        // 戦功関連
        _questPointAddLabel.alpha = 0f;
        // Every stage label starts invisible; each Setting method raises the alpha of the labels
        // it uses, and the Complete callbacks fade them out again.
        _questBonusPointAddLabel.alpha = 0f;
        _questBonusTitleLabel.alpha = 0f;
        _questBonusInfoLabel.alpha = 0f;
        // Both mission label lists are hidden in full, because common and character missions share
        // the same label slots.
        for (int i = 0; i < _questClearMissionTitleLabelList.Count; i++) {
            _questClearMissionTitleLabelList[i].alpha = 0f;
        }
        for (int i = 0; i < _questClearMissionPointLabelList.Count; i++) {
            _questClearMissionPointLabelList[i].alpha = 0f;
        }
        // _winBonusLabel is left visible here because it carries the status text set in
        // GetServerData.
        _winBonusTitleLabel.alpha = 0f;
        _winBonusPointLabel.alpha = 0f;
    }

    /// <summary>
    /// サーバーデータガット
    /// </summary>
    public void GetServerData(IBattleResultReporter resultReporter)
    {
        // Draws the starting state before any gain. With diff 0 the total is CurrentPoint minus
        // every gain, and isLvUpCheck false only records that rank in _questLvPrev without playing
        // the rank-up effect. This must run before the stage tweens, because they compare against
        // that rank.
        SetQuestPoint(0, false);

        QuestFinishDetail questFinishDetail = Data.QuestFinish.data;
        // The block is hidden when the bonus was earned earlier or when no win count is required;
        // otherwise it shows either the just-earned text or the number of wins still missing.
        if (questFinishDetail.WinBonusPointStatus == QuestFinishDetail.WinBonusStatus.AlreadyAchieved || questFinishDetail.WinCountForWinBonusPoint == 0)
        {
            _winBonusRoot.SetActive(false);
        }
        else
        {
            _winBonusRoot.SetActive(true);
            if (questFinishDetail.WinBonusPointStatus == QuestFinishDetail.WinBonusStatus.NowAchieved)
            {
                // NowAchieved means the bonus was earned in this battle, so a fixed text is shown.
                _winBonusLabel.text = Data.SystemText.Get("Quest_0041");
            }
            else if (questFinishDetail.WinBonusPointStatus == QuestFinishDetail.WinBonusStatus.NotAchieved)
            {
                // Remaining wins: with WinCountForWinBonusPoint 3 and WinCount 1, the format
                // argument is 2. Statuses other than NowAchieved and NotAchieved leave the label
                // text as it was.
                _winBonusLabel.text = string.Format(Data.SystemText.Get("Quest_0039"), questFinishDetail.WinCountForWinBonusPoint - questFinishDetail.WinCount);
            }
        }
    }

    /// <summary>
    /// クエストリスト生成
    /// </summary>
    public void CreateQuestList()
    {
        // Builds a medium, close-only dialog holding a fresh copy of the all-quests confirm
        // content; the dialog is not opened here but handed to the controller as _missionDialog.
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
        dialog.SetSize(DialogBase.Size.M);  // サイズをセット
        dialog.SetTitleLabel(Data.SystemText.Get("Quest_0005"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

        // Instantiate clones the serialized original, so CreateQuestAllConfirmDialog fills the
        // copy and leaves the original as it is.
        QuestAllConfirmDialog content = Instantiate(_questAllConfirmDialogOriginal);
        content.CreateQuestAllConfirmDialog();

        dialog.SetObj(content.gameObject);

        _battleResultNewControl._missionDialog = dialog;
    }

    /// <summary>
    /// クエスト獲得ポイントアニメーション設定
    /// </summary>
    public void SettingAddQuestPointTextAnimation()
    {
        // First stage: counts from 0 to AddPoint over 0.5 s after a 0.5 s delay. iTween calls
        // StartAddQuestPoint, UpdateQuestPoint and CompleteQuestPoint by name on this GameObject,
        // so renaming those methods breaks the animation.
        QuestFinishDetail questFinishDetail = Data.QuestFinish.data;
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash // ハッシュデータ
            (
                "from", 0,
                "to", questFinishDetail.AddPoint,
                "time", QUEST_RESULT_LABEL_DURATION,
                "delay", QUEST_RESULT_LABEL_DURATION,
                "onstart", "StartAddQuestPoint",
                "onupdate", "UpdateQuestPoint",
                "oncomplete", "CompleteQuestPoint",
                "easetype", iTween.EaseType.easeOutQuad
            )
        );

        // Zero counts as plus, so AddPoint 0 shows "+0" in the plus color; a negative value gets
        // no prefix because ToString already supplies the minus sign.
        bool isPlus = questFinishDetail.AddPoint >= 0;
        _questPointAddLabel.text = (isPlus ? "+" : string.Empty) + questFinishDetail.AddPoint;
        _questPointAddLabel.color = isPlus ? BattleResultUIController.PLUS_START_COLOR : BattleResultUIController.MINUS_START_COLOR;
        // The label fades in over 0.3 s and rises from 10 units below; once the count starts,
        // SetQuestPoint overwrites this text with the points still left to add.
        TweenAlpha.Begin(_questPointAddLabel.gameObject, 0.3f, 1f);
        iTween.MoveFrom(_questPointAddLabel.gameObject, iTween.Hash("y", _questPointAddLabel.transform.localPosition.y - 10f, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
    }
    /// <summary>
    /// クエスト勝利ボーナス獲得ポイントアニメーション設定
    /// </summary>
    public void AddWinBonusQuestPoint()
    {
        // Second stage: counts WinBonusPoint with the same timing; its update callback moves the
        // total on from where the first stage ended.
        QuestFinishDetail questFinishDetail = Data.QuestFinish.data;
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash // ハッシュデータ
            (
                "from", 0,
                "to", questFinishDetail.WinBonusPoint,
                "time", QUEST_RESULT_LABEL_DURATION,
                "delay", QUEST_RESULT_LABEL_DURATION,
                "onstart", "StartAddQuestPoint",
                "onupdate", "UpdateWinBonusQuestPoint",
                "oncomplete", "CompleteWinBonusQuestPoint",
                "easetype", iTween.EaseType.easeOutQuad
            )
        );
        // The title slides in from 50 units left at full opacity, while SetWinBonusQuestPoint
        // counts the point label text down.
        _winBonusPointLabel.text = "+" + questFinishDetail.WinBonusPoint;
        _winBonusPointLabel.color = BattleResultUIController.PLUS_END_COLOR;
        _winBonusTitleLabel.alpha = 1f;
        iTween.MoveFrom(_winBonusTitleLabel.gameObject, iTween.Hash("x", _winBonusTitleLabel.transform.localPosition.x - QUEST_RESULT_LABEL_MOVE_DISTANCE, "time", QUEST_RESULT_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
    }
    /// <summary>
    /// クエストボーナス獲得ポイントアニメーション設定
    /// </summary>
    public void SettingAddBounusQuestPointTextAnimation()
    {
        // Third stage: counts GetTotalBonusPoint with the same timing, using callbacks named for
        // bonus points.
        QuestFinishDetail questFinishDetail = Data.QuestFinish.data;
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash // ハッシュデータ
            (
                "from", 0,
                "to", questFinishDetail.GetTotalBonusPoint(),
                "time", QUEST_RESULT_LABEL_DURATION,
                "delay", QUEST_RESULT_LABEL_DURATION,
                "onstart", "StartAddQuestPoint",
                "onupdate", "UpdateBonusQuestPoint",
                "oncomplete", "CompleteBonusQuestPoint",
                "easetype", iTween.EaseType.easeOutQuad
            )
        );
        // Uses the same sign rule as the first stage, but the color is always PLUS_END_COLOR
        // whatever the sign.
        _questBonusPointAddLabel.text = (questFinishDetail.GetTotalBonusPoint() >= 0 ? "+" : string.Empty) + questFinishDetail.GetTotalBonusPoint();
        _questBonusPointAddLabel.color = BattleResultUIController.PLUS_END_COLOR;
        _questBonusTitleLabel.alpha = 1f;
        iTween.MoveFrom(_questBonusTitleLabel.gameObject, iTween.Hash("x", _questBonusTitleLabel.transform.localPosition.x - QUEST_RESULT_LABEL_MOVE_DISTANCE, "time", QUEST_RESULT_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        // The info label starts 0.1 s after the title, both in its fade and in its 50-unit slide.
        TweenAlpha.Begin(_questBonusInfoLabel.gameObject, 0.3f, 1f).delay = QUEST_RESULT_LABEL_DELAY;
        iTween.MoveFrom(_questBonusInfoLabel.gameObject, iTween.Hash("x", _questBonusInfoLabel.transform.localPosition.x - QUEST_RESULT_LABEL_MOVE_DISTANCE, "time", QUEST_RESULT_LABEL_DURATION, "delay", QUEST_RESULT_LABEL_DELAY, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
    }

    /// <summary>
    /// ミッション達成ポイント獲得アニメーション設定
    /// </summary>
    public void SettingAddCommonMissionQuestPointTextAnimation()
    {
        // Fourth stage: counts the sum of the common mission points.
        int totalPoint = Data.QuestFinish.data.GetTotalCommonMissionClearPoint();
        // When character missions follow, the completion callback also fades out the common
        // mission labels, because the character stage writes into the same label slots starting at
        // index 0.
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash // ハッシュデータ
            (
                "from", 0,
                "to", totalPoint,
                "time", QUEST_RESULT_LABEL_DURATION,
                "delay", QUEST_RESULT_LABEL_DURATION,
                "onstart", "StartAddQuestPoint",
                "onupdate", "UpdateCommonMissionQuestPoint",
                "oncomplete", Data.QuestFinish.data.CharacterMissionClearInfoList.Count > 0 ? "CompleteCommonMissionQuestPointDisappearLabel" : "CompleteCommonMissionQuestPoint",
                "easetype", iTween.EaseType.easeOutQuad
            )
        );
        // Each mission fills the label pair at its own index, so both label lists must hold at
        // least as many entries as CommonMissionClearInfoList; with an empty list no label is
        // shown, but the tween still runs.
        List<QuestFinishDetail.MissionClearInfo> missionClearInfoList = Data.QuestFinish.data.CommonMissionClearInfoList;
        for (int i = 0; i < missionClearInfoList.Count; i++)
        {
            _questClearMissionTitleLabelList[i].text = missionClearInfoList[i].MissionText;
            _questClearMissionPointLabelList[i].text = "+" + missionClearInfoList[i].MissionPoint.ToString();
            _questClearMissionTitleLabelList[i].alpha = 1f;
            iTween.MoveFrom(_questClearMissionTitleLabelList[i].gameObject, iTween.Hash("x", _questClearMissionTitleLabelList[i].transform.localPosition.x - QUEST_RESULT_LABEL_MOVE_DISTANCE, "time", QUEST_RESULT_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
            _questClearMissionPointLabelList[i].alpha = 1f;
            iTween.MoveFrom(_questClearMissionPointLabelList[i].gameObject, iTween.Hash("x", _questClearMissionPointLabelList[i].transform.localPosition.x - QUEST_RESULT_LABEL_MOVE_DISTANCE, "time", QUEST_RESULT_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        }
    }
    /// <summary>
    /// ミッション達成ポイント獲得アニメーション設定
    /// </summary>
    public void SettingAddCharacterMissionQuestPointTextAnimation()
    {
        // Fifth and last stage: counts the sum of the character mission points; its completion
        // only stops the particles, so these labels stay visible.
        int totalPoint = Data.QuestFinish.data.GetTotalCharacterMissionClearPoint();
        iTween.ValueTo
        (
            gameObject,
            iTween.Hash // ハッシュデータ
            (
                "from", 0,
                "to", totalPoint,
                "time", QUEST_RESULT_LABEL_DURATION,
                "delay", QUEST_RESULT_LABEL_DURATION,
                "onstart", "StartAddQuestPoint",
                "onupdate", "UpdateCharacterMissionQuestPoint",
                "oncomplete", "CompleteCharacterMissionQuestPoint",
                "easetype", iTween.EaseType.easeOutQuad
            )
        );
        // Reuses label slots from index 0 and overwrites any common mission text; the same length
        // requirement applies to CharacterMissionClearInfoList.
        List<QuestFinishDetail.MissionClearInfo> missionClearInfoList = Data.QuestFinish.data.CharacterMissionClearInfoList;
        for (int i = 0; i < missionClearInfoList.Count; i++)
        {
            _questClearMissionTitleLabelList[i].text = missionClearInfoList[i].MissionText;
            _questClearMissionPointLabelList[i].text = "+" + missionClearInfoList[i].MissionPoint.ToString();
            _questClearMissionTitleLabelList[i].alpha = 1f;
            iTween.MoveFrom(_questClearMissionTitleLabelList[i].gameObject, iTween.Hash("x", _questClearMissionTitleLabelList[i].transform.localPosition.x - QUEST_RESULT_LABEL_MOVE_DISTANCE, "time", QUEST_RESULT_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
            _questClearMissionPointLabelList[i].alpha = 1f;
            iTween.MoveFrom(_questClearMissionPointLabelList[i].gameObject, iTween.Hash("x", _questClearMissionPointLabelList[i].transform.localPosition.x - QUEST_RESULT_LABEL_MOVE_DISTANCE, "time", QUEST_RESULT_LABEL_DURATION, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        }
    }

    /// <summary>
    /// クエストポイントゲージ開始
    /// </summary>
    private void StartAddQuestPoint()
    {
        // Shared onstart callback of every stage: shows and restarts the gauge particles, which
        // each stage's completion callback stops.
        QuestPointGaugeEffect.gameObject.SetActive(true);
        QuestPointGaugeEffect.Play();
    }
    /// <summary>
    /// クエストポイント設定
    /// </summary>
    /// <param name="diffPoint">差分ポイント</param>
    /// <param name="isLvUpCheck">レベルアップ演出判定</param>
    private void SetQuestPoint(int diffPoint, bool isLvUpCheck)
    {
        // Outside quest battles nothing is drawn and _questLvPrev is left unchanged.
        if (GameMgr.GetIns().GetDataMgr().m_BattleType != DataMgr.BattleType.Quest)
        {
            return;
        }

        QuestFinishDetail questFinish = Data.QuestFinish.data;
        // Running total during the first stage: the final CurrentPoint minus every gain, plus the
        // amount counted so far. Example: CurrentPoint 500, AddPoint 30, win bonus 20, bonus 10,
        // both mission sums 0 and diffPoint 12 give 500-30-20-10+12 = 452. At diffPoint = AddPoint
        // this equals the starting total of SetWinBonusQuestPoint, so the stages join without a
        // jump.
        int newPoint = questFinish.CurrentPoint - questFinish.AddPoint - questFinish.WinBonusPoint - questFinish.GetTotalBonusPoint() - questFinish.GetTotalCommonMissionClearPoint() - questFinish.GetTotalCharacterMissionClearPoint() + diffPoint;

        int newQuestLv = GetQuestLv(newPoint);
        int newQuestPoint = GetQuestPointNow(newPoint);
        // Points still needed for the next rank, clamped at 0. NecessaryPointList must not be
        // empty, because the rank is used as a 1-based index into it.
        int newReQuestPoint = Mathf.Max(0, questFinish.NecessaryPointList[newQuestLv - 1] - newQuestPoint);

        _questPointLabel.text = newPoint.ToString();
        // Shows the part of AddPoint not yet moved into the total: with AddPoint 30 and diffPoint
        // 12 it reads "+18", and "+0" at the end.
        _questPointAddLabel.text = "+" + (questFinish.AddPoint - diffPoint);
        _questPointRestLabel.text = newReQuestPoint.ToString();
        // The gauge fill is the progress inside the current rank divided by that rank's
        // requirement, capped at 1; a requirement of 0 shows a full gauge instead of dividing by
        // zero.
        _questPointGaugeBar.Value = questFinish.NecessaryPointList[newQuestLv - 1] > 0f ? Mathf.Min((float)newQuestPoint / (float)questFinish.NecessaryPointList[newQuestLv - 1], 1f) : 1f;

        // レベルアップ演出
        if (isLvUpCheck && newQuestLv > _questLvPrev) {
            // The effects play only when the rank computed now is higher than the rank seen on the
            // previous call; the stored rank is then raised, so the same rise plays once. The
            // initial call passes isLvUpCheck false, so the starting rank cannot trigger it.
            var gMgr = GameMgr.GetIns();
            // ランクアップSE再生
            gMgr.GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_LEVELUP);

            // レベルアップ演出再生
            gMgr.GetEffectMgr().Start(
                EffectMgr.EffectType.CMN_RESULT_GAUGE_1,
                this._questPointGaugeBar.GetTransformGaugeStartEdge().position);
            _questLvPrev = newQuestLv;
        } else {
            // 現在のクエストランクを記憶する
            _questLvPrev = GetQuestLv(newPoint);
        }
    }
    /// <summary>
    /// クエスト勝利ボーナスポイント設定
    /// </summary>
    private void SetWinBonusQuestPoint(int diffPoint)
    {
        // Follows the same pattern as SetQuestPoint for the win bonus stage, but here the rank
        // check cannot be switched off.
        if (GameMgr.GetIns().GetDataMgr().m_BattleType != DataMgr.BattleType.Quest)
        {
            return;
        }

        QuestFinishDetail questFinish = Data.QuestFinish.data;
        // AddPoint is no longer subtracted because the first stage has already counted it; only
        // the win bonus and the later gains are taken off before diffPoint is added.
        int newPointWhenEndWinBonus = questFinish.CurrentPoint - questFinish.WinBonusPoint - questFinish.GetTotalBonusPoint() - questFinish.GetTotalCommonMissionClearPoint() - questFinish.GetTotalCharacterMissionClearPoint() + diffPoint;

        int newQuestLvWhenEndWinBonus = GetQuestLv(newPointWhenEndWinBonus);
        int newQuestPointWhenEndWinBonus = GetQuestPointNow(newPointWhenEndWinBonus);
        int newRePointWhenEndWinBonus = questFinish.NecessaryPointList[newQuestLvWhenEndWinBonus - 1];
        int newReQuestPointWhenEndWinBonus = Mathf.Max(0, newRePointWhenEndWinBonus - newQuestPointWhenEndWinBonus);

        _questPointLabel.text = newPointWhenEndWinBonus.ToString();
        // Counts the win bonus label down to "+0" as diffPoint reaches WinBonusPoint.
        _winBonusPointLabel.text = "+" + (questFinish.WinBonusPoint - diffPoint);
        _questPointRestLabel.text = newReQuestPointWhenEndWinBonus.ToString();
        // Same gauge rule as before: the ratio is capped at 1, and the gauge is full when the rank
        // requires 0 points.
        _questPointGaugeBar.Value = newRePointWhenEndWinBonus > 0 ? Mathf.Min((float)newQuestPointWhenEndWinBonus / newRePointWhenEndWinBonus, 1f) : 1f;

        // レベルアップ演出
        if (newQuestLvWhenEndWinBonus > _questLvPrev) {
            // A rank rise during this stage is compared against the rank left by the last update
            // of the previous stage.
            var gMgr = GameMgr.GetIns();
            // ランクアップSE再生
            gMgr.GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_LEVELUP);

            // レベルアップ演出再生
            gMgr.GetEffectMgr().Start(
                EffectMgr.EffectType.CMN_RESULT_GAUGE_1,
                this._questPointGaugeBar.GetTransformGaugeStartEdge().position);
            _questLvPrev = newQuestLvWhenEndWinBonus;
        } else {
            // 現在のクエストランクを記憶する
            _questLvPrev = GetQuestLv(newPointWhenEndWinBonus);
        }
    }
    /// <summary>
    /// クエストボーナスポイント設定
    /// </summary>
    private void SetBonusQuestPoint(int diffPoint)
    {
        // Bonus stage: follows the same steps as the win bonus stage.
        if (GameMgr.GetIns().GetDataMgr().m_BattleType != DataMgr.BattleType.Quest)
        {
            return;
        }

        QuestFinishDetail questFinish = Data.QuestFinish.data;
        // The base now excludes AddPoint and WinBonusPoint, because both are already in the total.
        int newPointWhenEndBonus = questFinish.CurrentPoint - questFinish.GetTotalBonusPoint() - questFinish.GetTotalCommonMissionClearPoint() - questFinish.GetTotalCharacterMissionClearPoint() + diffPoint;

        int newQuestLvWhenEndBonus = GetQuestLv(newPointWhenEndBonus);
        int newQuestPointWhenEndBonus = GetQuestPointNow(newPointWhenEndBonus);
        int newRePointWhenEndBonus = questFinish.NecessaryPointList[newQuestLvWhenEndBonus - 1];
        int newReQuestPointWhenEndBonus = Mathf.Max(0, newRePointWhenEndBonus - newQuestPointWhenEndBonus);

        _questPointLabel.text = newPointWhenEndBonus.ToString();
        // Counts the bonus label down as the tween advances.
        _questBonusPointAddLabel.text = "+" + (questFinish.GetTotalBonusPoint() - diffPoint);
        _questPointRestLabel.text = newReQuestPointWhenEndBonus.ToString();
        _questPointGaugeBar.Value = questFinish.NecessaryPointList[newQuestLvWhenEndBonus - 1] > 0f ? Mathf.Min((float)newQuestPointWhenEndBonus / (float)questFinish.NecessaryPointList[newQuestLvWhenEndBonus - 1], 1f) : 1f;

        // レベルアップ演出
        if (newQuestLvWhenEndBonus > _questLvPrev) {
            var gMgr = GameMgr.GetIns();
            // ランクアップSE再生
            gMgr.GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_LEVELUP);

            // レベルアップ演出再生
            gMgr.GetEffectMgr().Start(
                EffectMgr.EffectType.CMN_RESULT_GAUGE_1,
                this._questPointGaugeBar.GetTransformGaugeStartEdge().position);
            this._questLvPrev = newQuestLvWhenEndBonus;
        } else {
            // 現在のクエストランクを記憶する
            this._questLvPrev = GetQuestLv(newPointWhenEndBonus);
        }
    }

    /// <summary>
    /// 月間ミッションポイント設定
    /// </summary>
    private void SetCommonMissionQuestPoint(int diffPoint)
    {
        // Common mission stage: only the total, the remaining points and the gauge move; the
        // per-mission labels keep the values written when the stage started.
        if (GameMgr.GetIns().GetDataMgr().m_BattleType != DataMgr.BattleType.Quest)
        {
            return;
        }

        QuestFinishDetail questFinish = Data.QuestFinish.data;
        // Only the common and character mission points are still outside the total here.
        int newPointWhenEndCommonMission = questFinish.CurrentPoint - questFinish.GetTotalCommonMissionClearPoint() - questFinish.GetTotalCharacterMissionClearPoint() + diffPoint;

        int newQuestLvWhenEndCommonMission = GetQuestLv(newPointWhenEndCommonMission);
        int newQuestPointWhenEndCommonMission = GetQuestPointNow(newPointWhenEndCommonMission);
        int newRePointWhenEndCommonMission = questFinish.NecessaryPointList[newQuestLvWhenEndCommonMission - 1];
        int newReQuestPointWhenEndCommonMission = Mathf.Max(0, newRePointWhenEndCommonMission - newQuestPointWhenEndCommonMission);

        _questPointLabel.text = newPointWhenEndCommonMission.ToString();
        _questPointRestLabel.text = newReQuestPointWhenEndCommonMission.ToString();
        _questPointGaugeBar.Value = questFinish.NecessaryPointList[newQuestLvWhenEndCommonMission - 1] > 0f ? Mathf.Min((float)newQuestPointWhenEndCommonMission / (float)questFinish.NecessaryPointList[newQuestLvWhenEndCommonMission - 1], 1f) : 1f;

        // レベルアップ演出
        if (newQuestLvWhenEndCommonMission > _questLvPrev) {
            var gMgr = GameMgr.GetIns();
            // ランクアップSE再生
            gMgr.GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_LEVELUP);

            // レベルアップ演出再生
            gMgr.GetEffectMgr().Start(
                EffectMgr.EffectType.CMN_RESULT_GAUGE_1,
                this._questPointGaugeBar.GetTransformGaugeStartEdge().position);
            this._questLvPrev = newQuestLvWhenEndCommonMission;
        } else {
            // 現在のクエストランクを記憶する
            this._questLvPrev = GetQuestLv(newPointWhenEndCommonMission);
        }
    }
    /// <summary>
    /// ミッションポイント設定
    /// </summary>
    private void SetCharacterMissionQuestPoint(int diffPoint)
    {
        // Character mission stage, the last one: its starting total is the end total of the common
        // mission stage.
        if (GameMgr.GetIns().GetDataMgr().m_BattleType != DataMgr.BattleType.Quest)
        {
            return;
        }

        QuestFinishDetail questFinish = Data.QuestFinish.data;
        // Only the character mission points are taken off, so when diffPoint equals their sum the
        // total shown is CurrentPoint itself. The local names reuse the common mission wording but
        // hold character mission values.
        int newPointWhenEndCommonMission = questFinish.CurrentPoint - questFinish.GetTotalCharacterMissionClearPoint() + diffPoint;

        int newQuestLvWhenEndCommonMission = GetQuestLv(newPointWhenEndCommonMission);
        int newQuestPointWhenEndCommonMission = GetQuestPointNow(newPointWhenEndCommonMission);
        int newRePointWhenEndCommonMission = questFinish.NecessaryPointList[newQuestLvWhenEndCommonMission - 1];
        int newReQuestPointWhenEndCommonMission = Mathf.Max(0, newRePointWhenEndCommonMission - newQuestPointWhenEndCommonMission);

        _questPointLabel.text = newPointWhenEndCommonMission.ToString();
        _questPointRestLabel.text = newReQuestPointWhenEndCommonMission.ToString();
        _questPointGaugeBar.Value = questFinish.NecessaryPointList[newQuestLvWhenEndCommonMission - 1] > 0f ? Mathf.Min((float)newQuestPointWhenEndCommonMission / (float)questFinish.NecessaryPointList[newQuestLvWhenEndCommonMission - 1], 1f) : 1f;

        // レベルアップ演出
        if (newQuestLvWhenEndCommonMission > _questLvPrev) {
            var gMgr = GameMgr.GetIns();
            // ランクアップSE再生
            gMgr.GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_LEVELUP);

            // レベルアップ演出再生
            gMgr.GetEffectMgr().Start(
                EffectMgr.EffectType.CMN_RESULT_GAUGE_1,
                this._questPointGaugeBar.GetTransformGaugeStartEdge().position);
            this._questLvPrev = newQuestLvWhenEndCommonMission;
        } else {
            // 現在のクエストランクを記憶する
            this._questLvPrev = GetQuestLv(newPointWhenEndCommonMission);
        }
    }

    /// <summary>
    /// Target of the first stage's onupdate, passed to iTween by name; it turns on the rank-up
    /// check that the initial call in GetServerData leaves off.
    /// </summary>
    private void UpdateQuestPoint(int num)
    {
        SetQuestPoint(num, true);
    }
    /// <summary>
    /// Target of the win bonus stage's onupdate, looked up by name.
    /// </summary>
    private void UpdateWinBonusQuestPoint(int num)
    {
        SetWinBonusQuestPoint(num);
    }
    /// <summary>
    /// Target of the bonus stage's onupdate, looked up by name.
    /// </summary>
    private void UpdateBonusQuestPoint(int num)
    {
        SetBonusQuestPoint(num);
    }

    /// <summary>
    /// 月間ミッション達成表示完了後更新
    /// </summary>
    /// <param name="num">ポイント</param>
    private void UpdateCommonMissionQuestPoint(int num)
    {
        SetCommonMissionQuestPoint(num);
    }
    /// <summary>
    /// ミッション達成表示完了後更新
    /// </summary>
    /// <param name="num">ポイント</param>
    private void UpdateCharacterMissionQuestPoint(int num)
    {
        SetCharacterMissionQuestPoint(num);
    }

    /// <summary>
    /// クエストポイント表示開始完了
    /// </summary>
    private void CompleteQuestPoint()
    {
        // クエストポイントゲージ表示パーティクル停止
        QuestPointGaugeEffect.Stop();

        // Fades the first stage's point label out over 0.5 s once the count ends.
        TweenAlpha.Begin(_questPointAddLabel.gameObject, 0.5f, 0f);
    }
    /// <summary>
    /// Ends the win bonus stage: stops the particles and fades both win bonus labels out over 0.5
    /// s.
    /// </summary>
    private void CompleteWinBonusQuestPoint()
    {
        // クエストポイントゲージ表示パーティクル停止
        QuestPointGaugeEffect.Stop();

        TweenAlpha.Begin(_winBonusTitleLabel.gameObject, 0.5f, 0f);
        TweenAlpha.Begin(_winBonusPointLabel.gameObject, 0.5f, 0f);
    }
    /// <summary>
    /// Ends the bonus stage the same way; the info label is not faded and stays on screen.
    /// </summary>
    private void CompleteBonusQuestPoint()
    {
        // クエストポイントゲージ表示パーティクル停止
        QuestPointGaugeEffect.Stop();

        TweenAlpha.Begin(_questBonusTitleLabel.gameObject, 0.5f, 0f);
        TweenAlpha.Begin(_questBonusPointAddLabel.gameObject, 0.5f, 0f);
    }

    /// <summary>
    /// Used instead of CompleteCommonMissionQuestPoint when character missions exist, so the shared
    /// label slots are cleared before the next stage fills them.
    /// </summary>
    private void CompleteCommonMissionQuestPointDisappearLabel()
    {
        CompleteCommonMissionQuestPoint();

        List<QuestFinishDetail.MissionClearInfo> missionClearInfoList = Data.QuestFinish.data.CommonMissionClearInfoList;
        for (int i = 0; i < missionClearInfoList.Count; i++)
        {
            TweenAlpha.Begin(_questClearMissionTitleLabelList[i].gameObject, 0.5f, 0f);
            TweenAlpha.Begin(_questClearMissionPointLabelList[i].gameObject, 0.5f, 0f);
        }
    }
    /// <summary>
    /// Chosen when no character missions follow, so the common mission labels stay visible.
    /// </summary>
    private void CompleteCommonMissionQuestPoint()
    {
        // クエストポイントゲージ表示パーティクル停止
        QuestPointGaugeEffect.Stop();
    }

    /// <summary>
    /// The character mission labels are left visible after the last stage.
    /// </summary>
    private void CompleteCharacterMissionQuestPoint()
    {
        // クエストポイントゲージ表示パーティクル停止
        QuestPointGaugeEffect.Stop();
    }

    /// <summary>
    /// 所持ポイントからクエストランクを取得する
    /// </summary>
    /// <param name="initPoint">ポイント</param>
    /// <returns>ランク</returns>
    private int GetQuestLv(int initPoint)
    {
        // Ranks start at 1; each entry of NecessaryPointList is the number of points needed to
        // pass that rank, and the entries are summed into cumulative thresholds.
        int returnLv = 1;
        int totalNecessaryPoint = 0;

        List<int> allQuestLvStartNecessaryPoint = Data.QuestFinish.data.NecessaryPointList;
        // Example with the list [100, 200, 300]: 250 passes the 100 threshold (rank 2) and stops
        // at the 300 threshold, giving rank 2; 50 stops at once, giving rank 1.
        for (int i = 0; i < allQuestLvStartNecessaryPoint.Count; i++)
        {
            totalNecessaryPoint += allQuestLvStartNecessaryPoint[i];

            if (initPoint < totalNecessaryPoint)
            {
                break;
            }

            returnLv += 1;
        }

        // Points beyond the last threshold would give Count + 1, so the result is capped at the
        // highest rank; 700 with the list above returns 3.
        return Mathf.Min(returnLv, allQuestLvStartNecessaryPoint.Count);
    }
    /// <summary>
    /// 所持ポイントからをクエストポイントだけを割り出す。
    /// </summary>
    /// <param name="initPoint">ポイント</param>
    /// <returns>クエストランク</returns>
    private int GetQuestPointNow(int initPoint)
    {
        // Subtracts each rank's requirement in turn until the rest is smaller than the next
        // requirement; the remainder is the progress inside the current rank.
        int returnPoint = initPoint;

        List<int> allQuestLvStartNecessaryPoint = Data.QuestFinish.data.NecessaryPointList;
        // With [100, 200, 300], 250 becomes 150 after the first entry and stops because 150 < 200,
        // giving 150 of 200 with 50 still needed. Past the top, 700 leaves 100 after all three
        // entries.
        for (int i = 0; i < allQuestLvStartNecessaryPoint.Count; i++)
        {
            if (returnPoint < allQuestLvStartNecessaryPoint[i])
            {
                break;
            }

            returnPoint -= allQuestLvStartNecessaryPoint[i];
        }

        return returnPoint;
    }
}
