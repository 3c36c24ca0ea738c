/*
 * Sets up the hill background and serves both HILL and HILL_RIOT effects. The build only reparents
 * the field, reads the gimmick audio list, runs the shader step on whatever _fieldObjDictionary
 * already holds, and then sets IsLoadDone. Tap and set effects switch on the virtual FieldId, so
 * HillRiotingField gets the riot effects by overriding FieldId alone. The opening moves the camera
 * in two 2s legs, and the gimmick and shake coroutines only yield.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///背景フィールド管理("エリアNo."フィールド)
/// </summary>
public class HillField : BackGroundBase
{
    ///////////////////
    #region 変数
    #endregion 変数


    ///////////////////
    #region パブリック変数

    public HillField(string bgmId = "NONE") : base(bgmId)
    {
    }

    /// <summary>
    /// フィールドID
    /// </summary>
    public override int FieldId { get { return (int)BattleDefine.FIELD_ID.HILL; } }

    #endregion パブリック変数


    ///////////////////
    #region パブリック関数
    #endregion ///////////


    ///////////////////
    #region プライベート関数

    /// <summary>
    /// 3Dフィールド構築
    /// </summary>
    protected override void BattleFieldBuild()
    {
        // 3D背景設定
        BattleCoroutine.GetInstance().StartCoroutine(ObjectChecker(0.5f, _str3DFieldPath, () =>
        {

            //ギミックSEの取得
            Field = GameObject.Find(_str3DFieldPath);
            Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
            GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

            // No parts are registered in this class, so the list holds only entries already in the
            // dictionary.
            var keysList = new List<string>(_fieldObjDictionary.Keys);
            List<GameObject> fieldObjList = new List<GameObject>();
            for (int i = 0; i < _fieldObjDictionary.Count; i++)
            {
                fieldObjList.Add(_fieldObjDictionary[keysList[i]]);
            }
            GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(fieldObjList, () =>
            {
                // フィールド変更用マネージャー
                SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                IsLoadDone = true;
            }, true, true);
        }));
    }

    /// <summary>
    /// フィールドをタップした際の演出を再生する
    /// 各背景クラスで処理を実装
    /// </summary>
    /// <param name="areaId">AreaId</param>
    /// <param name="pos">タップ座標</param>
    public override void StartFieldTapEffect(int areaId, Vector3 pos)
    {
        base.StartFieldTapEffect(areaId, pos);
        // FieldId is virtual. On HillField it returns HILL, and on HillRiotingField it returns
        // HILL_RIOT, which selects the second case.
        switch (FieldId)
        {
            // 野原
            case (int)BattleDefine.FIELD_ID.HILL:
                // Area 1 plays TAP_21_1 and area 2 plays TAP_21_2. Other area ids add nothing.
                switch (areaId)
                {
                    case 1: GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_21_1, pos, null); break;
                    case 2: GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_21_2, pos, null); break;
                }
                break;

            // 騒乱の野原
            case (int)BattleDefine.FIELD_ID.HILL_RIOT:
                // Area 1 plays TAP_23_1 and area 2 plays TAP_23_2. Other area ids add nothing.
                switch (areaId)
                {
                    case 1: GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_23_1, pos, null); break;
                    case 2: GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_23_2, pos, null); break;
                }
                break;
        }

    }

    /// <summary>
    /// 3Dフィールドを設定する際の演出を再生する
    /// </summary>
    /// <param name="pos">座標</param>
    public override void StartFieldSetEffect(Vector3 pos)
    {
        // 演出再生
        switch (FieldId)
        {
            // 野原
            case (int)BattleDefine.FIELD_ID.HILL:
                // Field set effect for HILL.
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_21, pos, null);
                break;

            // 騒乱の野原
            case (int)BattleDefine.FIELD_ID.HILL_RIOT:
                // Field set effect for HILL_RIOT. Any other FieldId plays no set effect.
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_23, pos, null);
                break;
        }
    }


    protected override System.Collections.IEnumerator RunFieldOpening()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);

        // カメラ位置へリセット
        _battleCamera.Camera.transform.localPosition = new Vector3(-2050, -1600, -75);
        // Snaps the camera to the start pose so every opening begins from the same view.
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-33, 43, -60));

        // Move and rotate both take 2.0s with easeInOutQuad, so they end together when the 2.0s
        // wait below finishes.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(60, -80, -430), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-37, 83, -87), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        // Waits for the first leg to finish before the zoom-out tween replaces it.
        yield return new WaitForSeconds(2.0f);

        // ズームアウト演出
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
        // The zoom-out runs for 2s with easeInOutExpo to the battle pose, and the coroutine does
        // not wait for it.
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));


        // A zero wait ends the coroutine one yield later.
        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// Reads the counter for "FieldGimic1", which throws KeyNotFoundException if the tag has no
    /// entry, but never changes it and plays nothing.
    /// </summary>
    protected override System.Collections.IEnumerator RunFieldGimic(GameObject obj)
    {
        switch (obj.tag)
        {
            case "FieldGimic1":
                if (_gimicCntDictionary[obj.tag] == 0)
                {
                }
                break;
        }


        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// Yields once with a zero wait and does nothing else, so a shake on this field has no visible
    /// effect from this class.
    /// </summary>
    protected override System.Collections.IEnumerator RunFieldShake()
    {
        yield return new WaitForSeconds(0.0f);
    }

    #endregion ///////////////////
}
