/*
 * Builds and animates a palace battle field for BackGroundBase, which holds the shared state.
 * BattleFieldBuild passes ObjectChecker the 3D field path with a setup callback. That callback
 * reparents the found field and fills three name-keyed dictionaries: child objects, Animators and
 * particle systems. Every scene method reads those fixed keys, so it must run only after that
 * callback; IsLoadDone is set later, inside the shader setup callback. RunFieldOpening sets
 * tapestry speeds and the random timer, then scripts an iTween camera sweep. RunFieldGimic and
 * RunFieldShake trigger armor, chandelier and tapestry animations, and UpdateFieldRandom counts
 * the timer down each frame to retrigger the tapestries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SinobiFight;
/// <summary>
/// 宮廷
/// </summary>
public class RoyalPalaceField : BackGroundBase
{
    // コンストラクタ
    public RoyalPalaceField(string bgmId = "NONE") : base(bgmId) { }

    // フィールドID
    public override int FieldId { get { return 4; } }

    // バトルフィールド生成
    protected override void BattleFieldBuild()
    {
        // ブリンキングロード：3Dフィールド
        BattleCoroutine.GetInstance().StartCoroutine(
            ObjectChecker(0.5f, _str3DFieldPath, () => {
                // 3Dフィールドを探し、シーンの子要素に加える
                Field = GameObject.Find(_str3DFieldPath);
                // The found field is moved under the game manager object. GameObject.Find returns
                // null when no object matches the path, and that would throw here.
                Field.transform.parent = GameMgr.GetIns().m_GameManagerObj.transform;

                // オーディオリストをコピー
                GimicAudioList = Field.GetComponent<AudioList>().GimicAudioList;

                // フィールドの子要素を探して連想配列に追加
                _fieldModel = Field.transform.Find("md_bf_plce_root").gameObject;
                // Particles04 is looked up under the model root, not directly under Field, and is
                // kept in _fieldParticles because the particle system lookups below search its
                // children.
                _fieldParticles = _fieldModel.transform.Find("Particles04").gameObject;
                // This entry is keyed by the object's own name, "Particles04". Dictionary.Add
                // throws ArgumentException if a key is already present, so every key added to
                // _fieldObjDictionary must be unique.
                _fieldObjDictionary.Add(_fieldParticles.name, _fieldParticles);
                // The short keys "chandelier", "armor", "tapestry_a" and "tapestry_b" are the same
                // strings the Animator dictionary and every scene method look up, so renaming one
                // means renaming all of its lookups.
                _fieldObjDictionary.Add("chandelier", _fieldModel.transform.Find("md_bf_plce_01_chandelier").gameObject);
                _fieldObjDictionary.Add("armor", _fieldModel.transform.Find("md_bf_plce_01_armor").gameObject);
                _fieldObjDictionary.Add("tapestry_a", _fieldModel.transform.Find("md_bf_plce_01_tapestry_a").gameObject);
                _fieldObjDictionary.Add("tapestry_b", _fieldModel.transform.Find("md_bf_plce_01_tapestry_b").gameObject);

                // アニメーションコンポーネントを取得して連想配列に追加
                m_FieldAnimatorDictionary.Add("armor", _fieldObjDictionary["armor"].GetComponent<Animator>());
                // GetComponent returns null when the object has no Animator, and that null is
                // stored as is. The failure would then surface only later, when a scene method
                // sets a trigger or speed on it.
                m_FieldAnimatorDictionary.Add("chandelier", _fieldObjDictionary["chandelier"].GetComponent<Animator>());
                m_FieldAnimatorDictionary.Add("tapestry_a", _fieldObjDictionary["tapestry_a"].GetComponent<Animator>());
                m_FieldAnimatorDictionary.Add("tapestry_b", _fieldObjDictionary["tapestry_b"].GetComponent<Animator>());

                // フィールドパーティクルの子要素を探して連想配列に追加
                _fieldParticleSystemDictionary.Add("armor_threat", _fieldParticles.transform.Find("armor_threat").GetComponent<ParticleSystem>());
                // Only these two particle systems are registered, and the armor gimmick plays one
                // or the other depending on its random branch.
                _fieldParticleSystemDictionary.Add("armor_demo", _fieldParticles.transform.Find("armor_demo").GetComponent<ParticleSystem>());

                // マテリアル適用対象リストを作成
                List<string> keys = new List<string>(_fieldObjDictionary.Keys);
                // maList ends up holding five objects, the particle root plus the four model
                // parts, in the dictionary's key enumeration order.
                List<GameObject> maList = new List<GameObject>();
                // keys is a snapshot of the dictionary's keys, so indexing keys[i] up to Count
                // visits each entry exactly once.
                for (int i = 0; i < _fieldObjDictionary.Count; i++)
                {
                    maList.Add(_fieldObjDictionary[keys[i]]);
                }

                // マテリアル適用＆シェーダー微調整
                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(maList, () => {
                    // 背景キャラ同期コンポーネントを子オブジェクトから取得
                    SetShaderGlobalColorBG = Field.transform.Find("SetMaterialColorBGManager").GetComponent<SetShaderGlobalColorBG>();

                    // ロード完了フラグをON
                    IsLoadDone = true;
                }, true, true);
            }));
    }

    // フィールドセットエフェクト起動
    public override void StartFieldSetEffect(Vector3 pos)
    {
        // The same CMN_FIELD_SET_4 effect is always started at the given position. Unlike the tap
        // handler, this method does not call the base class.
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_SET_4, pos, null);
    }

    // フィールドタップエフェクト起動
    public override void StartFieldTapEffect(int areaId, Vector3 pos)
    {
        // 基底クラスで起動
        base.StartFieldTapEffect(areaId, pos);

        // エフェクト起動
        switch (areaId)
        {
            // Area 1 and area 2 each start their own tap effect after the base class effect. Any
            // other areaId gets only what the base class starts.
            case 1:
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_4_1, pos, null);
                break;
            case 2:
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_FIELD_TAP_4_2, pos, null);
                break;
        }
    }

    // フィールドシーン：オープニング
    protected override IEnumerator RunFieldOpening()
    {
        // 効果音再生
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(
            string.Format("se_field_{0}_appear_1", _str3DFieldNo),
            "se_field_" + _str3DFieldNo
        );

        // タペストリーの移動速度をランダムに設定
        m_FieldAnimatorDictionary["tapestry_a"].speed = 0.4f + UnityEngine.Random.value * 0.2f;
        // Random.value lies between 0 and 1, so each tapestry speed falls between 0.4 and 0.6; for
        // example, 0.5 gives 0.4 + 0.1 = 0.5. The two tapestries draw separate values, so they
        // sway at different speeds.
        m_FieldAnimatorDictionary["tapestry_b"].speed = 0.4f + UnityEngine.Random.value * 0.2f;

        // ランダムアクション：発生時間セット
        m_RandomActionTime = 20.0f;

        // バトルカメラ初期設定
        _battleCamera.Camera.transform.localPosition = new Vector3(-460.0f, 85.0f, -100.0f);
        // The starting pose must be set before the tweens below are created, because they move the
        // camera from its current local transform to their targets.
        _battleCamera.Camera.transform.localRotation = Quaternion.Euler(new Vector3(-25.0f, -97.0f, 93.0f));

        // バトルカメラ：移動開始
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "position", new Vector3(880.0f, -545.0f, -50.0f),
            "time", 2.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutQuad
        ));

        // バトルカメラ：回転開始
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "rotation", new Vector3(-25.0f, -97.0f, 93.0f),
            "time", 2.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutQuad
        ));

        // ウェイト：フィールド構築中演出完了
        yield return new WaitForSeconds(0.5f);

        // アニメーション再生
        m_FieldAnimatorDictionary["armor"].SetTrigger("Threat");

        // エフェクト起動
        _fieldParticleSystemDictionary["armor_threat"].Play();

        // ウェイト：フィールドアクション演出完了
        yield return new WaitForSeconds(1.5f);

        // 効果音再生
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CAMERA_ZOOM_OUT);

        // バトルカメラ：移動開始
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "position", new Vector3(240.0f, -250.0f, -400.0f),
            "time", 1.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInExpo
        ));

        // バトルカメラ：回転開始
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "rotation", new Vector3(-5.0f, -5.0f, 40.0f),
            "time", 1.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInExpo
        ));

        // バトルカメラ：移動開始
        iTween.MoveTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "position", _battleCamera.BattleCameraPos,
            "time", 1.0f,
            "delay", 1.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
        ));

        // バトルカメラ：回転開始
        iTween.RotateTo(_battleCamera.Camera.gameObject, iTween.Hash(
            "rotation", _battleCamera.BattleCameraRot,
            "time", 1.0f,
            "delay", 1.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
        ));

        // ウェイト：シーン終了
        yield return new WaitForSeconds(0.0f);
    }

    // フィールドシーン：フィールドギミック
    protected override IEnumerator RunFieldGimic(GameObject obj)
    {
        // 鎧：運動開始分岐用乱数
        int randGimic;

        // ギミック判定
        switch (obj.tag)
        {
            // ギミック１：鎧
            case "FieldGimic1":

                // カウンタチェック
                if (_gimicCntDictionary[obj.tag] == 0)
                {
                    // カウンタ加算
                    _gimicCntDictionary[obj.tag]++;

                    // 分岐用乱数セット
                    randGimic = UnityEngine.Random.Range(1, 3);

                    // 効果音再生
                    GameMgr.GetIns().GetSoundMgr().PlaySeByStr(
                        string.Format("se_field_{0}_gim_{1}", _str3DFieldNo, randGimic),
                        "se_field_" + _str3DFieldNo
                    );

                    // 分岐で使う条件演出生成
                    switch (randGimic)
                    {
                        // 鎧１
                        case 1:
                            // アニメーション再生
                            m_FieldAnimatorDictionary["armor"].SetTrigger("Threat");

                            // 演出によって変化するエフェクト起動
                            _fieldParticleSystemDictionary["armor_threat"].Play();

                            // 演出の長さ分ウェイト
                            yield return new WaitForSeconds(1.0f);
                            // Random.Range with int arguments excludes the upper bound, so
                            // randGimic is 1 or 2. That one value picks both the sound name suffix
                            // and this branch; branch 1 waits 1.0 second.
                            break;

                        // 鎧２
                        case 2:
                            // アニメーション再生
                            m_FieldAnimatorDictionary["armor"].SetTrigger("Demo");

                            // 演出によって変化するエフェクト起動
                            _fieldParticleSystemDictionary["armor_demo"].Play();

                            // 演出の長さ分ウェイト
                            yield return new WaitForSeconds(7.1f);
                            // Branch 2 waits 7.1 seconds. During either wait the counter stays at
                            // 1, so further RunFieldGimic calls with this tag skip the whole block
                            // until the counter is reset below.
                            break;
                    }

                    // カウンタリセット
                    _gimicCntDictionary[obj.tag] = 0;
                }

                // Any tag other than FieldGimic1 does nothing and falls through to the final zero
                // wait. _gimicCntDictionary must already hold the FieldGimic1 key, or the counter
                // lookup throws KeyNotFoundException.
                break;
        }

        // ウェイト：シーン終了
        yield return new WaitForSeconds(0.0f);
    }

    // フィールドシーン：フィールド揺れ
    protected override IEnumerator RunFieldShake()
    {
        // アニメーション再生
        m_FieldAnimatorDictionary["armor"].SetTrigger("Shake");
        // The armor and chandelier only receive a Shake trigger, while the tapestries also get a
        // faster speed before their trigger.
        m_FieldAnimatorDictionary["chandelier"].SetTrigger("Shake");

        // ギミック動作中のタペストリー再生速度
        m_FieldAnimatorDictionary["tapestry_a"].speed = 0.8f + UnityEngine.Random.value * 0.4f;
        // The shake speed range is 0.8 to 1.2, double the idle range of 0.4 to 0.6 used in
        // RunFieldOpening; for example, a Random.value of 0.5 gives 1.0.
        m_FieldAnimatorDictionary["tapestry_b"].speed = 0.8f + UnityEngine.Random.value * 0.4f;

        // アニメーション再生
        m_FieldAnimatorDictionary["tapestry_a"].SetTrigger("Shake");
        // Both tapestries are triggered after their speeds are raised, so the Shake animation
        // plays at the faster rate during the 3 second wait.
        m_FieldAnimatorDictionary["tapestry_b"].SetTrigger("Shake");

        // ウェイト：タペストリーが停止するまで
        yield return new WaitForSeconds(3.0f);

        // タペストリーの移動速度をランダムに戻す
        m_FieldAnimatorDictionary["tapestry_a"].speed = 0.4f + UnityEngine.Random.value * 0.2f;
        // After the wait, new idle speeds are drawn instead of restoring the earlier ones, so
        // every shake leaves the tapestries with fresh speeds in the 0.4 to 0.6 range.
        m_FieldAnimatorDictionary["tapestry_b"].speed = 0.4f + UnityEngine.Random.value * 0.2f;

        // ウェイト：シーン終了
        yield return new WaitForSeconds(0.0f);
    }

    // フィールドシーン：フィールドランダム
    public override void UpdateFieldRandom()
    {
        // ランダム変動の場合
        if (IsFieldRandom)
        {
            // コマ進行
            m_RandomActionTime -= Time.deltaTime;

            // ランダム時間が経過した場合
            if (m_RandomActionTime <= 0.0f)
            {
                // アニメーションをランダム再生
                m_FieldAnimatorDictionary["tapestry_a"].SetTrigger("LoopRandom");
                // While IsFieldRandom is set, the timer drops by the frame time. When it reaches
                // zero, both tapestries get LoopRandom and the next interval is drawn between 20
                // and 40 seconds; for example, a Random.value of 0.25 gives 25 seconds. The first
                // firing comes 20 seconds after RunFieldOpening sets the timer.
                m_FieldAnimatorDictionary["tapestry_b"].SetTrigger("LoopRandom");

                // ランダム時間を再セット
                m_RandomActionTime = UnityEngine.Random.value * 20.0f + 20.0f;
            }
        }
    }
}
