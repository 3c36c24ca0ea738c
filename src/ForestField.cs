/*
 * Builds and animates the forest battle background. BattleFieldBuild passes 0.5f and
 * _str3DFieldPath to ObjectChecker and runs its callback on BattleCoroutine. That callback finds
 * the field object, registers model parts, animators and particle systems in the shared
 * dictionaries under short keys, and sets IsLoadDone only after the shader step reports back.
 * RunFieldOpening, RunFieldGimic and RunFieldShake look up those same keys, so they depend on the
 * build having finished. Tap and set effects pass the given position to EffectMgr.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///背景フィールド管理(フォレスト)
/// </summary>
public class ForestField : BackGroundBase
{
    ///////////////////
    #region 変数
    #endregion 変数


    ///////////////////
    #region パブリック変数

    public ForestField(string bgmId = "NONE") : base(bgmId)
    {
    }


    /// <summary>
    /// フィールドID
    /// </summary>
    public override int FieldId { get { return (int)BattleDefine.FIELD_ID.FOREST; } }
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
            // Moves the found field under the game manager object, so the field's transform now
            // follows that object.
            Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;
            // If the field root has no AudioList component, GetComponent returns null and reading
            // GimicAudioList throws NullReferenceException.
            GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

            // Model を探す.
            _fieldModel = Field.transform.Find("md_bf_frst_root").gameObject;
            // Child objects of this particles container are found by name when the particle
            // systems are registered below.
            _fieldParticles = _fieldModel.transform.Find("Particles01").gameObject;
            // The particles object is stored under its own name. Dictionary.Add throws on a key
            // that is already present, so each key added here must be new to the dictionary when
            // this callback runs.
            _fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);
            // "mainTree_door", "moveBranch_a" and "moveBranch_b" are the keys that the animator
            // dictionary and the coroutines below use.
            _fieldObjDictionary.Add("mainTree_door", _fieldModel.transform.Find("md_bf_frst_01_mainTree_door").gameObject);
            _fieldObjDictionary.Add("moveBranch_a", _fieldModel.transform.Find("md_bf_frst_01_moveBranch_a").gameObject);
            _fieldObjDictionary.Add("moveBranch_b", _fieldModel.transform.Find("md_bf_frst_01_moveBranch_b").gameObject);

            // アニメーター
            m_FieldAnimatorDictionary.Add("mainTree_door", _fieldObjDictionary["mainTree_door"].GetComponent<Animator>());
            // The animators are stored under the same keys as their objects. The door animator is
            // driven by the opening and the gimmick, and the two branch animators by the shake.
            m_FieldAnimatorDictionary.Add("moveBranch_a", _fieldObjDictionary["moveBranch_a"].GetComponent<Animator>());
            m_FieldAnimatorDictionary.Add("moveBranch_b", _fieldObjDictionary["moveBranch_b"].GetComponent<Animator>());

            // パーティクルシステム
            _fieldParticleSystemDictionary.Add("leaf", _fieldParticles.transform.Find("leaf").GetComponent<ParticleSystem>());
            // "tree_gimic_1" and "tree_gimic_2" are chosen by the random roll in RunFieldGimic,
            // "leaf" is played by RunFieldShake and "fairy_opening" by RunFieldOpening.
            _fieldParticleSystemDictionary.Add("tree_gimic_1", _fieldParticles.transform.Find("tree_gimic_1").GetComponent<ParticleSystem>());
            _fieldParticleSystemDictionary.Add("tree_gimic_2", _fieldParticles.transform.Find("tree_gimic_2").GetComponent<ParticleSystem>());
            _fieldParticleSystemDictionary.Add("fairy_opening", _fieldParticles.transform.Find("fairy_opening").GetComponent<ParticleSystem>());
            // Takes a snapshot of the keys so the values can be read by index. The list then holds
            // every object in the dictionary, including the four registered above, in enumeration
            // order.
            var keysList = new List<string>(_fieldObjDictionary.Keys);
            List<GameObject> fieldObjList = new List<GameObject>();
            for(int i = 0; i < _fieldObjDictionary.Count; i++)
            {
                fieldObjList.Add(_fieldObjDictionary[keysList[i]]);
            }
            // Nothing after this call sets the load flag. Only the completion callback does, so
            // anything waiting on IsLoadDone also waits for the shader step.
            GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(fieldObjList, () =>
            {
                // フィールド変更用マネージャー
                SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();
                // The flag is set after SetShaderGlobalColorBG is assigned, so once the load is
                // done that reference has already been looked up.
                IsLoadDone = true;
            }, true, true);

        }));
    }

    /// <summary>
    /// 3Dフィールドを設定する際の演出を再生する
    /// </summary>
    /// <param name="pos">座標</param>
    public override void StartFieldSetEffect(Vector3 pos)
    {
        // 演出再生
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_1, pos, null);
    }

    /// <summary>
    /// フィールドをタップした際の演出を再生する
    /// 各背景クラスで処理を実装
    /// </summary>
    /// <param name="areaId">AreaId</param>
    /// <param name="pos">タップ座標</param>
    public override void StartFieldTapEffect(int areaId, Vector3 pos)
    { 
        // The base effect runs first, then the area-specific effect is added on top.
        base.StartFieldTapEffect(areaId, pos);
        // Area 1 plays TAP_1_1 and area 2 plays TAP_1_2. Any other area id gets nothing from this
        // switch.
        switch (areaId)
        {
            case 1: GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_1_1, pos, null); break;
            case 2: GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_1_2, pos, null); break;
        }
    }




    /// <summary>
    /// Plays the appear SE and the fairy particles, and opens the door fast. It then snaps the
    /// camera to a fixed start pose, tweens it for 2s, closes the door and zooms out to the battle
    /// camera pose.
    /// </summary>
    protected override System.Collections.IEnumerator RunFieldOpening()
    {
        // The SE name is built from _str3DFieldNo as "se_field_{no}_appear_1", and "se_field_{no}"
        // is passed as the second argument.
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_appear_1", _str3DFieldNo), "se_field_" + _str3DFieldNo);
        _fieldParticleSystemDictionary["fairy_opening"].Play();
        m_FieldAnimatorDictionary["mainTree_door"].SetTrigger("OpenFast");

        // カメラ位置へリセット
        _battleCamera.Camera.transform.localPosition = new Vector3(-660, 200, -150);
        // Euler angles in degrees for the start pose. They are set together with the position so
        // the tween always starts from the same pose.
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-15, -90, 90));

        // Move and rotate share a time of 2.0s and the same easing, so they finish together when
        // the 2.0s wait below ends.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(-500, 10, -20), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-40, -90, 90), "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        // Waits for the first camera leg to finish before closing the door and starting the
        // zoom-out.
        yield return new WaitForSeconds(2.0f);

        // ズームアウト演出
        m_FieldAnimatorDictionary["mainTree_door"].SetTrigger("CloseFast");
        // Zoom-out leg one runs from 0 to 1s with easeInExpo to an intermediate pose.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CAMERA_ZOOM_OUT);

        // With "islocal" true, the targets are local coordinates, matching the localPosition and
        // localRotation set above.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", new Vector3(-150, -50, -100), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", new Vector3(-30, -20, 25), "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInExpo));

        // The "delay" of 1.0 starts leg two when leg one ends. It reaches BattleCameraPos and
        // BattleCameraRot about 2s after the zoom-out begins.
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash("position", _battleCamera.BattleCameraPos, "time", 1.0f, "delay", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash("rotation", _battleCamera.BattleCameraRot, "time", 1.0f, "delay", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

        // The coroutine ends here without waiting, while both zoom-out legs are still tweening.
        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// Only the "FieldGimic1" tag does anything. Its counter in _gimicCntDictionary works as a busy
    /// flag: 0 means idle, and it is raised while the sequence runs and reset after 1.5 + 1.0 + 3.0
    /// = 5.5s.
    /// </summary>
    protected override System.Collections.IEnumerator RunFieldGimic(GameObject obj)
    {
        switch (obj.tag)
        {
            case "FieldGimic1":
                // The indexer throws KeyNotFoundException if the tag has no entry. A nonzero value
                // means a run is in progress, so the tap is ignored.
                if(_gimicCntDictionary[obj.tag] == 0) { 
                    ++_gimicCntDictionary[obj.tag];
                    // 木の扉を開く
                    m_FieldAnimatorDictionary["mainTree_door"].SetTrigger("Open");
                    // Random.Range with int arguments excludes the maximum, so rnd is 1 or 2. The
                    // same value picks the SE here and the particle at the switch below.
                    int rnd = Random.Range(1, 3);      // 1～2
                    // For example, rnd = 2 plays "se_field_{no}_gim_2" and later "tree_gimic_2".
                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(string.Format("se_field_{0}_gim_{1}", _str3DFieldNo , rnd), "se_field_"+_str3DFieldNo);

                    // The particle starts 1.5s after the door opens.
                    yield return new WaitForSeconds(1.5f);

                    switch (rnd)
                    {
                        case 1: _fieldParticleSystemDictionary["tree_gimic_1"].Play(); break;
                        case 2: _fieldParticleSystemDictionary["tree_gimic_2"].Play(); break;
                    }
                    yield return new WaitForSeconds(1.0f);

                    // 木の扉を閉じる
                    m_FieldAnimatorDictionary["mainTree_door"].SetTrigger("Close");
                    // The flag stays raised for 3s after Close, so a new tap cannot restart the
                    // door before its close animation has time to play.
                    yield return new WaitForSeconds(3.0f);

                    _gimicCntDictionary[obj.tag] = 0;
                }
                break;
        }


        yield return new WaitForSeconds(0.0f);
    }

    /// <summary>
    /// Plays the leaf particles and shakes both branches. Each branch gets its own random speed
    /// from 1.0 to 1.5, so the two rarely move in step.
    /// </summary>
    protected override System.Collections.IEnumerator RunFieldShake()
    {
        // ゆれるパーティクル再生
        _fieldParticleSystemDictionary["leaf"].Play();

        // 枝揺らす
        m_FieldAnimatorDictionary["moveBranch_a"].speed = 1.0f + (Random.value * 0.5f);
        // The speed is set before the trigger so the shake plays at the new speed.
        m_FieldAnimatorDictionary["moveBranch_a"].SetTrigger("Shake");
        m_FieldAnimatorDictionary["moveBranch_b"].speed = 1.0f + (Random.value * 0.5f);
        m_FieldAnimatorDictionary["moveBranch_b"].SetTrigger("Shake");
        yield return new WaitForSeconds(0.0f);
    }

    #endregion ///////////////////
}
