/*
 * Builds and drives one side's leader character in battle. CreateLoadResouceVfx returns a deferred
 * effect, and when that effect runs it assembles the 3D encampment frame, shield, life icon,
 * stencil mask sprites, an optional Spine avatar, two message labels and a class job icon, then
 * hides the root. Later calls rely on the fields that loader fills. PlayMotion, ChangeFace and
 * OutFrame act only after SetAnimationEnable(true). Voice calls are passed to a
 * LeaderVoiceManager. IsWaiting and IsRecovery feed the environment label. Subclasses supply the
 * side-specific positions, sorting orders, stencil value and ids.
 */
using UnityEngine;
using System.Collections;
using Wizard.Battle.Sound;
using System.Linq;
using Wizard.Battle.View.Vfx;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Wizard.Battle.Skill;

namespace Wizard.Battle.Player.ClassCharacter
{
    public abstract class ClassCharacterBase : IClassCharacter
    {
        /// <summary>
        /// The instantiated Spine avatar. It is null when no prefab exists for the skin id or after
        /// ClearSpineObject, and the avatar methods check it before tweening.
        /// </summary>
        protected GameObject _spineObject;
        /// <summary>
        /// The avatar's child named by ANIMATION_TRANSFORM_NAME. Its scale sizes _spineEvolveScale
        /// and its localPosition offsets the OutFrame target.
        /// </summary>
        protected Transform _animationTransform;

        /// <summary>
        /// Scale the avatar returns to in IntoFrame. Worked: 6.4 * 1.003125 = 6.42 and 20.48 *
        /// 1.003125 = 20.544, giving (6.42, 6.42, 20.544).
        /// </summary>
        readonly Vector3 SPINE_DEFAULT_SCALE = new Vector3(6.4f, 6.4f, 20.48f) * SPINE_CORRECTION_SCALE;
        readonly Vector3 SPINE_DEFAULT_ROTATION = Vector3.zero;
        /// <summary>
        /// Local rotation tweened to in OutFrame; SPINE_DEFAULT_ROTATION is tweened back to in
        /// IntoFrame.
        /// </summary>
        readonly Vector3 SPINE_EVOLVE_ROTATION = new Vector3(-10, 0, -1.5f);

        /// <summary>
        /// World position of the root, taken right after its local position is applied in the
        /// loader.
        /// </summary>
        protected Vector3 _initPosition;

        protected Spine.Unity.SkeletonMecanim _skeletonMecanim;
        protected Animator _animator;
        /// <summary>
        /// _maskSprite stays inside the frame as the stencil mask; _maskOutSprite is a much larger
        /// mask that is active only while the avatar is out of frame.
        /// </summary>
        protected SpriteRenderer _maskSprite, _maskOutSprite;

        /// <summary>
        /// Per-instance copies of the loaded materials, so writing _Stencil on them leaves the
        /// shared asset untouched.
        /// </summary>
        protected Material _spineMaterial;
        protected Material _maskMaterial;

        /// <summary>
        /// Target scale for OutFrame, computed once when the avatar loads.
        /// </summary>
        protected Vector3 _spineEvolveScale;

        LeaderVoiceManager _leaderVoiceManager;

        /// <summary>
        /// Gate for PlayMotion, ChangeFace and OutFrame. It stays false until
        /// SetAnimationEnable(true).
        /// </summary>
        bool _isAnimation = false;
        readonly string ANIMATION_TRANSFORM_NAME = "AnimationTransform";
        protected const float SPINE_CORRECTION_SCALE = 1.003125f;
        /// <summary>
        /// Local offset that OutFrame adds to the avatar's AnimationTransform position to get its
        /// pop-out target.
        /// </summary>
        readonly Vector3 OUT_OF_FRAME_POSITION = new Vector3(3, 2, -6);

        /// <summary>
        /// Both labels are created under the battle UI container and start inactive.
        /// </summary>
        GameObject _emotionLabel;
        GameObject _enviromentLabel;

        /// <summary>
        /// Built once while null and reused on later loads. jobSprite is looked up again under it
        /// each time.
        /// </summary>
        GameObject _jobSpriteRoot;
        UISprite jobSprite;

        /// <summary>
        /// World position shared by the emotion label and the environment label.
        /// </summary>
        protected abstract Vector3 MessagePosition { get; }

        public GameObject GameObject { get; protected set; }
        protected abstract string GetTagName();
        protected abstract Quaternion ConvertBackPanelRotation(Quaternion originalRotation);
        protected abstract Vector3 GetPosition();
        protected abstract void SetUpAnchor(GameObject o);
        protected abstract void AttachOtherUI(GameObject o);
        protected abstract Vector3 GetSpinePosition();
        protected abstract Vector3 GetMaskImagePosition();
        protected abstract Vector3 GetShieldPosition();
        protected abstract Vector3 GetLifeIconPosition();
        protected abstract string GetTextureName();
        protected abstract Quaternion GetMaskImageRotation();
        protected abstract Vector3 ConvertSpineScale(Vector3 originalScale);
        protected abstract int GetSpineSortingOrder();
        protected abstract int GetMaskSortingOrder();
        protected abstract int GetEmoteLabelDepth();
        protected abstract int GetCharaId();
        protected abstract int GetSkinId();
        protected abstract int GetStencil();
        protected abstract Vector3 GetJobIconPosition();
        protected abstract Vector3 GetJobIconScale();
        protected abstract bool IsPlayer();
        protected abstract Vector3 GetJobIconInnerScale();
        protected abstract Vector3 GetJobIconInnerPosition();

        /// <summary>
        /// Only the voice manager is made here. Everything visual waits for the effect returned by
        /// CreateLoadResouceVfx.
        /// </summary>
        protected ClassCharacterBase()
        {
            _leaderVoiceManager = new LeaderVoiceManager();
        }

        /// <summary>
        /// Calling this builds nothing. The lambda runs when the returned InstantVfx executes, and
        /// it must finish before any method that reads the mask, label, animator or job icon
        /// fields.
        /// </summary>
        public virtual VfxBase CreateLoadResouceVfx()
        {
            return InstantVfx.Create(() =>
            {
                // Master data for this character. Its path picks the root prefab and its
                // ClassColorId picks the encampment texture.
                var masterData = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(GetCharaId());
                var classResourceCreator = new ClassCardCreator(
                        Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(
                            Cute.Toolbox.ResourcesManager.GetAssetTypePath(masterData.path, Cute.ResourcesManager.AssetLoadPathType.ClassCharaMesh, isLow: true),       //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                            isVersioning: true, isCLuaRuntime: false));
                GameObject classRoot = classResourceCreator.LoadRootObject();
                // The clone sits under a new ClassCharacterRoot parent. SetUpAnchor and
                // AttachOtherUI receive that parent, not the clone.
                var classCharaParent = NGUITools.AddChild(BattleManagerBase.GetIns().Battle3DContainer);
                classCharaParent.name = "ClassCharacterRoot";
                var classChara = GameMgr.GetIns().GetPrefabMgr().CloneObjectToParent(classRoot, classCharaParent);

                SetUpAnchor(classCharaParent);
                AttachOtherUI(classCharaParent);

                // The prefab must have children named ClassObj and Collider; if either is missing,
                // Find returns null and .gameObject throws.
                var classBase = classChara.transform.Find("ClassObj").gameObject;
                var classCollider = classChara.transform.Find("Collider").gameObject;

                // ルートの情報を設定
                GameObject = classChara;
                GameObject.tag = GetTagName();
                // The tag is added to the name as well, so the two sides' objects stay
                // distinguishable.
                GameObject.name = GameObject.name + GetTagName();
                GameObject.transform.localPosition = GetPosition();
                _initPosition = GameObject.transform.position;

                // convert3Dのスケールを調整
                classBase.transform.localScale = Global.CLASS_BATTLE_SCALE;

                // Tag情報を変更
                classBase.tag = GetTagName();
                classCollider.tag = GetTagName();

                // The child named Class carries the frame mesh and the renderer that gets the
                // class materials.
                var classFrameObj = classBase.transform.Find("Class");
                classFrameObj.GetComponent<MeshFilter>().sharedMesh = Cute.Toolbox.ResourcesManager.LoadObject<Mesh>(
                            Cute.Toolbox.ResourcesManager.GetAssetTypePath("md_Encampment_Frame", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMesh, isLow: true),        //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                            isVersioning: true, isCLuaRuntime: false);

                // カードのパラメータを設定
                var cardTemplate = classChara.AddComponent<CardTemplate>();
                // The CardTemplate wires the frame, collider, glow effect and life label into the
                // card system, so the leader is handled through the same fields as a card.
                cardTemplate.CardWrapObjTemp = classBase;
                cardTemplate.Collider = classCollider.GetComponent<BoxCollider>();

                // 背面の回転
                var classBackTransform = classFrameObj.transform;
                // Each subclass derives the back panel rotation from the mesh's current local
                // rotation.
                classBackTransform.localRotation = ConvertBackPanelRotation(classBackTransform.localRotation);

                // 盾
                var classShieldGameObj = classBase.transform.Find("Shield").gameObject;
                classShieldGameObj.GetComponent<MeshFilter>().sharedMesh = Cute.Toolbox.ResourcesManager.LoadObject<Mesh>(
                               Cute.Toolbox.ResourcesManager.GetAssetTypePath("md_Encampment_Shield", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMesh, isLow: true),       //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                               isVersioning: true, isCLuaRuntime: false);

                classShieldGameObj.GetComponent<MeshRenderer>().sharedMaterial = Cute.Toolbox.ResourcesManager.LoadObject<Material>(
                            Cute.Toolbox.ResourcesManager.GetAssetTypePath("mt_Encampment_Shield", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial, isLow: true),        //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                            isVersioning: true, isCLuaRuntime: false);
                classShieldGameObj.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
                            Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_Encampment_Shield", Cute.ResourcesManager.AssetLoadPathType.ClassCharaTexture, isLow: true),           //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                            isVersioning: true, isCLuaRuntime: false);

                classShieldGameObj.transform.localPosition = GetShieldPosition();
                classShieldGameObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);

                GameMgr.GetIns().GetEffectMgr().SetParticleShader(classShieldGameObj);

                // クラスマテリアル生成

                var classMeshRenderer = classFrameObj.GetComponent<MeshRenderer>();

                // Loaded with an as-cast. If the result is null the texture step is skipped and
                // null is passed on to SetupClassMaterialToCenterCharacterMesh.
                var classMaterial_frame = Cute.Toolbox.ResourcesManager.LoadObject(
                    Cute.Toolbox.ResourcesManager.GetAssetTypePath("mt_Encampment_Frame", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial, isLow: true),        //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                    isVersioning: true, isCLuaRuntime: false) as Material;
                if (classMaterial_frame != null)
                {
                    classMaterial_frame.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
                    Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_Encampment_Frame", Cute.ResourcesManager.AssetLoadPathType.ClassCharaFrameTexture, isLow: true),   //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                        isVersioning: true, isCLuaRuntime: false);
                }

                var classMaterial_base = Cute.Toolbox.ResourcesManager.LoadObject<Material>(
                    Cute.Toolbox.ResourcesManager.GetAssetTypePath(GetTextureName(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial, isLow: true),           //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                    isVersioning: true, isCLuaRuntime: false);

                // The color id is formatted as two digits, so 3 gives "03" and 12 gives "12".
                classMaterial_base.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
                    Cute.Toolbox.ResourcesManager.GetAssetTypePath(((int)masterData.ClassColorId).ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaEncampment, isLow: true),      //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                    isVersioning: true, isCLuaRuntime: false);

                // クラスのメッシュにマテリアルをアタッチ
                CardCreatorBase.SetupClassMaterialToCenterCharacterMesh(classMeshRenderer, classMaterial_base, classMaterial_frame);

                // シールドを表示
                classShieldGameObj.SetActive(true);

                // The battle setup loader supplies the life icon prefab used below.
                var battleSetupLoader = BattleManagerBase.GetIns().SBattleLoad;

                // エフェクトチェンジ用通常エフェクトを生成
                var normalFrameEffect = GameMgr.GetIns().GetPrefabMgr().CloneObjectToParent(
                    Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(
                        Cute.Toolbox.ResourcesManager.GetAssetTypePath("cmn_frame_class_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D, isLow: true),
                        isVersioning: true, isCLuaRuntime: false),
                    BattleManagerBase.GetIns().Battle3DContainer);
                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(normalFrameEffect, null, true, true);

                // The effect is reparented before its local values are set, so position, rotation
                // and scale are relative to classBase.
                normalFrameEffect.transform.parent = classBase.transform;
                normalFrameEffect.transform.localPosition = new Vector3(0.0f, 0.1f, 0.15f);
                normalFrameEffect.transform.localRotation = GetMaskImageRotation();
                normalFrameEffect.transform.localScale = new Vector3(6.4f, 6.4f, 20.48f);

                normalFrameEffect.SetActive(false); // 生成直後は光らせない

                // Stored inactive; the card system can switch this normal frame glow on later.
                cardTemplate.FrameEffectNormal = normalFrameEffect;


                // LifeIconを生成
                var lifeIconObj = GameMgr.GetIns().GetPrefabMgr().CloneObjectToParent(
                    battleSetupLoader.LifePoolIcon,
                    BattleManagerBase.GetIns().Battle3DContainer
                );
                lifeIconObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                // Reparenting happens before the local position, so GetLifeIconPosition is
                // measured from the shield.
                lifeIconObj.transform.parent = classShieldGameObj.transform;
                lifeIconObj.transform.localPosition = GetLifeIconPosition();

                // クラス
                classBase.transform.localScale = new Vector3(80.0f, 80.0f, 25.0f);

                classCollider.transform.localScale = new Vector3(80.0f, 80.0f, 25.0f);

                // The parameters of card id 0 give the life value the label starts with.
                var cardParam = CardMaster.GetInstanceForBattle().GetCardParameterFromId(0);

                var lifeLabel = lifeIconObj.transform.Find("LifeLabel").GetComponent<UILabel>();
                cardTemplate.LifeLabelTemp = lifeLabel;
                lifeLabel.text = cardParam.Life.ToString();

                // クラスの
                _maskSprite = new GameObject().AddComponent<SpriteRenderer>();
                _maskSprite.sprite = Cute.Toolbox.ResourcesManager.LoadObject<Sprite>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_encampment_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaTexture, isLow: true),            //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                                                      isVersioning: true, isCLuaRuntime: false);

                // A copy of the mask material, shared by both mask sprites, so setting the stencil
                // here sets it for both.
                _maskMaterial = UnityEngine.Object.Instantiate(
                    Cute.Toolbox.ResourcesManager.LoadObject<Material>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("mt_encampment_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial, isLow: true),             //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                        isVersioning: true, isCLuaRuntime: false));
                _maskMaterial.SetInt("_Stencil", GetStencil());

                _maskSprite.material = _maskMaterial;

                _maskSprite.transform.parent = classBase.transform;
                _maskSprite.transform.localPosition = GetMaskImagePosition();
                _maskSprite.transform.localScale = Vector3.one * 0.46f;
                // Layer 10 is used for both mask sprites and for the job icon objects.
                _maskSprite.gameObject.layer = 10;
                _maskSprite.sortingOrder = GetMaskSortingOrder();
                _maskSprite.name = "SpineMask";
                _maskSprite.transform.localRotation = GetMaskImageRotation();

                _maskOutSprite = new GameObject().AddComponent<SpriteRenderer>();
                _maskOutSprite.sprite = Cute.Toolbox.ResourcesManager.LoadObject<Sprite>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_encampment_mask_out", Cute.ResourcesManager.AssetLoadPathType.ClassCharaTexture, isLow: true),            //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                    isVersioning: true, isCLuaRuntime: false);


                _maskOutSprite.material = _maskMaterial;


                _maskOutSprite.transform.parent = classBase.transform;
                _maskOutSprite.transform.localPosition = GetMaskImagePosition();
                // The out-of-frame mask is far larger than the inner one (30 against 0.46) and
                // stays inactive until OutFrame.
                _maskOutSprite.transform.localScale = new Vector3(30f, 30f, 1);
                _maskOutSprite.gameObject.layer = 10;
                _maskOutSprite.sortingOrder = GetMaskSortingOrder();
                _maskOutSprite.name = "SpineMaskOut";
                _maskOutSprite.gameObject.SetActive(false);

                // Cleared first, so a missing skin prefab leaves no avatar. The other avatar
                // fields are only assigned inside the branch below.
                _spineObject = null;
                var spinePrefab = Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(
                    Cute.Toolbox.ResourcesManager.GetAssetTypePath(GetSkinId().ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSpine, isLow: true),          //[#53183] 暫定対処　低画質版クラス３Ｄ素材共通表示対応
                    isVersioning: true, isCLuaRuntime: false);
                if (spinePrefab != null)
                {
                    _spineObject = UnityEngine.Object.Instantiate(spinePrefab) as GameObject;
                    // Later code reads this transform without a null check, so the avatar prefab
                    // must contain this child.
                    _animationTransform = _spineObject.transform.Find(ANIMATION_TRANSFORM_NAME);
                    var spineTransform = _spineObject.transform;
                    spineTransform.parent = classBase.transform;
                    spineTransform.localPosition = GetSpinePosition();
                    // The subclass adjusts the prefab's own scale, for example to mirror it for
                    // one side.
                    spineTransform.localScale = ConvertSpineScale(spineTransform.localScale);

                    _skeletonMecanim = spineTransform.GetComponentInChildren<Spine.Unity.SkeletonMecanim>();
                    _skeletonMecanim.gameObject.GetComponent<MeshRenderer>().sortingOrder = GetSpineSortingOrder();
                    _animator = spineTransform.GetComponentInChildren<Animator>();
                    _animator.speed = 1;

                    // The material is copied before the stencil is written, so other avatars that
                    // use the same asset are unaffected.
                    _spineMaterial = UnityEngine.Object.Instantiate(_skeletonMecanim.GetComponent<MeshRenderer>().material);
                    _spineMaterial.SetInt("_Stencil", GetStencil());
                    _skeletonMecanim.GetComponent<MeshRenderer>().material = _spineMaterial;

                    // The sign is discarded, so a mirrored AnimationTransform still gives a
                    // positive size. Worked: a scale of (-1, 1, 1) gives (6.42, 6.42, 20.544) *
                    // 1.3 = (8.346, 8.346, 26.7072).
                    _spineEvolveScale = new Vector3(
                                            SPINE_DEFAULT_SCALE.x * Mathf.Abs(_animationTransform.localScale.x),
                                            SPINE_DEFAULT_SCALE.y * Mathf.Abs(_animationTransform.localScale.y),
                                            SPINE_DEFAULT_SCALE.z * Mathf.Abs(_animationTransform.localScale.z)
                                        ) * 1.3f;
                }

                // The prefab must be loaded into the prefab manager before Get can return it.
                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/EmotionMessage");
                _emotionLabel = NGUITools.AddChild(BattleManagerBase.GetIns().BtlUIContainer, GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/EmotionMessage"));
                _emotionLabel.transform.Find("Scale").GetComponent<UIPanel>().depth = GetEmoteLabelDepth();
                _emotionLabel.SetActive(false);

                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/EnvironmentMessage");
                _enviromentLabel = NGUITools.AddChild(BattleManagerBase.GetIns().BtlUIContainer, GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/EnvironmentMessage"));
                _enviromentLabel.SetActive(false);


                // Cleared, then either built fresh below or found again under the existing root.
                jobSprite = null;
                // Unity reports a destroyed object as null, so the root is rebuilt if the earlier
                // one was destroyed.
                if (_jobSpriteRoot == null)
                {
                    _jobSpriteRoot = new GameObject("jobSpriteRoot");
                    _jobSpriteRoot.transform.parent = classBase.transform;
                    _jobSpriteRoot.transform.localScale = Vector3.one;
                    _jobSpriteRoot.transform.localPosition = GetJobIconPosition();
                    _jobSpriteRoot.transform.localScale = GetJobIconScale();

                    var jobSpriteObj = new GameObject("jobSprite");
                    jobSpriteObj.transform.parent = _jobSpriteRoot.transform;
                    jobSpriteObj.transform.localScale = Vector3.one;
                    jobSpriteObj.transform.localPosition = Vector3.zero;
                    jobSprite = jobSpriteObj.AddComponent<UISprite>();
                    jobSprite.gameObject.layer = 10;
                    // FirstOrDefault leaves the atlas null if no atlas named Battle is registered.
                    jobSprite.atlas = UIManager.GetInstance().GetAtlasList().FirstOrDefault(s => s.name == "Battle");
                    jobSprite.height = jobSprite.width = 80;
                    jobSprite.transform.localScale = GetJobIconInnerScale();
                    jobSprite.transform.localPosition = GetJobIconInnerPosition();
                    jobSprite.depth = 1;

                    var jobSpriteBGObj = new GameObject("jobSpriteBG");

                    jobSpriteBGObj.transform.parent = _jobSpriteRoot.transform;
                    // The background is squashed to 0.91 height for the player; the enemy side
                    // keeps full scale.
                    jobSpriteBGObj.transform.localScale = new Vector3(1, 0.91f, 1);
                    if (!IsPlayer())
                    {
                        jobSpriteBGObj.transform.localScale = Vector3.one;
                    }

                    jobSpriteBGObj.transform.localPosition = Vector3.zero;
                    jobSpriteBGObj.gameObject.layer = 10;
                    var jobSpriteBG = jobSpriteBGObj.AddComponent<UISprite>();
                    jobSpriteBG.gameObject.layer = 10;
                    jobSpriteBG.atlas = UIManager.GetInstance().GetAtlasList().FirstOrDefault(s => s.name == "Battle");
                    jobSpriteBG.width = 40;
                    jobSpriteBG.height = 50;
                    jobSpriteBG.spriteName = "nt_battle_icon_class_color_bg";
                    // Depth 0 keeps the background behind the class icon, which uses depth 1.
                    jobSpriteBG.depth = 0;
                }

                // Looked up by name so the sprite is found whether it was just built or already
                // existed.
                jobSprite = _jobSpriteRoot.transform.Find("jobSprite").GetComponent<UISprite>();
                var classId = IsPlayer() ? GameMgr.GetIns().GetDataMgr().GetPlayerClassId() : GameMgr.GetIns().GetDataMgr().GetEnemyClassId();    //[#47781] アビリティ発生時、ダメージ数値演出対応　陣営で分岐
                // The class id is appended after a 0. For example, class 4 gives
                // nt_battle_icon_class_color_04.
                jobSprite.spriteName = "nt_battle_icon_class_color_0" + classId;

                // クラスサービス目デイド：4
                // クラスレベンジ：6
                BattlePlayerBase battlePlayer;
                if (IsPlayer())
                {
                    battlePlayer = BattleManagerBase.GetIns().BattlePlayer;
                }
                else
                {
                    battlePlayer = BattleManagerBase.GetIns().BattleEnemy;
                }

                // For class 4 the icon is refreshed on every PP change of this side's player; for
                // class 6 it is refreshed on each berserk check and once right away.
                if (classId == 4)
                {
                    battlePlayer.OnChangePP += (changePpCount) =>
                    {
                        UpdateAwakeCount();
                    };
                }
                else if (classId == 6)
                {
                    (battlePlayer.Class as ClassBattleCardBase).OnBerserkCheck += (isNowForceVerserk) =>
                    {
                        return UpdateRevengeCount(isNowForceVerserk);
                    };

                    UpdateRevengeCount(false);
                }

                // The whole leader ends inactive; other code must activate GameObject to show it.
                GameObject.SetActive(false);
            });
        }

        // アビリティ用
        void UpdateAwakeCount()
        {
            BattlePlayerBase battlePlayer;
            if (IsPlayer())
            {
                battlePlayer = BattleManagerBase.GetIns().BattlePlayer;
            }
            else
            {
                battlePlayer = BattleManagerBase.GetIns().BattleEnemy;
            }

            // A PP total of 6 or less keeps sprite 04; 7 or more switches to 14.
            if (battlePlayer.PpTotal < 7)
            {
                jobSprite.spriteName = "nt_battle_icon_class_color_04";
            }
            else
            {
                jobSprite.spriteName = "nt_battle_icon_class_color_14";
            }
        }

        // アビリティ用
        VfxBase UpdateRevengeCount(bool isNowForceVerserk)
        {
            BattlePlayerBase battlePlayer;
            if (IsPlayer())
            {
                battlePlayer = BattleManagerBase.GetIns().BattlePlayer;
            }
            else
            {
                battlePlayer = BattleManagerBase.GetIns().BattleEnemy;
            }

            // The two conditions are exact opposites, so exactly one branch runs. Life 11 without
            // forced berserk gives 06; life 10, or any forced berserk, gives 16.
            if (battlePlayer.Class.Life > 10 && !battlePlayer.Class.SkillApplyInformation.IsForceBerserk)
            {
                jobSprite.spriteName = "nt_battle_icon_class_color_06";
            }
            else if (battlePlayer.Class.Life <= 10 || battlePlayer.Class.SkillApplyInformation.IsForceBerserk)
            {
                jobSprite.spriteName = "nt_battle_icon_class_color_16";
            }
            // The icon change is immediate, so an empty effect is returned to satisfy the event's
            // return type.
            return NullVfx.GetInstance();
        }

        public void ClearSpineObject()
        {
            // Only the avatar is destroyed. The mask sprites, labels and job icon stay, but with
            // the animator fields null the motion and face methods do nothing.
            if (_spineObject != null)
            {
                UnityEngine.Object.Destroy(_spineObject);
            }
            _spineObject = null;
            _skeletonMecanim = null;
            _animator = null;
            _spineMaterial = null;
            _maskMaterial = null;
        }

        public void PlayMotion(ClassCharaPrm.MotionType motionType)
        {
            // 再生フラグが立ってなかったら
            if (BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
            {
                return;
            }

            if (!_isAnimation || _animator == null) return;
            // The enum name must match a trigger parameter on the Animator.
            _animator.SetTrigger(motionType.ToString());
            // Schedules a reset of the face to skin_01 once the triggered motion should have
            // finished.
            BattleCoroutine.GetInstance().StartCoroutine(this.WaitMotionEnd());
        }

        IEnumerator WaitMotionEnd()
        {
            // Waiting one frame lets the Animator enter the triggered state before its length is
            // read.
            yield return null;
            float wait = 0;
            if(GetCurrentClipIsName(ClassCharaPrm.MotionType.idle))
            {
                // アバターが再生したMotionのスピードが0になり、止まるので、Input.DeltaTimeがうまく処理できず、true経路に入ってしまっているため、調整
                wait = _animator.GetCurrentAnimatorStateInfo(0).length * 0.5f;
            }
            else
            {
                // アバターが再生したMotionのスピードが0になり、止まるので、Input.DeltaTimeがうまく処理できず、true経路に入ってしまっているため、調整
                wait = _animator.GetCurrentAnimatorStateInfo(0).length;
            }

            //一回のワード再生終了時間から調整(スピードupにより確認されている問題)
            wait -= Time.deltaTime*2;

            yield return new WaitForSeconds(wait);
            // Goes through ChangeFace, so the recovery and animation gates are checked again when
            // the wait ends.
            ChangeFace(ClassCharaPrm.FaceType.skin_01);
        }

        public void ChangeFace(ClassCharaPrm.FaceType faceType)
        {
            // 再生フラグが立ってなかったら
            if (BattleManagerBase.GetIns () == null || BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
            {
                return;
            }

            if (!_isAnimation || _skeletonMecanim == null) return;
            // The skin switch is delayed by one frame through the coroutine.
            BattleCoroutine.GetInstance().StartCoroutine(WaitChangeFace(faceType));
        }

        IEnumerator WaitChangeFace(ClassCharaPrm.FaceType faceType)
        {
            yield return null;

            var name = faceType.ToString();
            Spine.Skeleton skeleton = _skeletonMecanim.skeleton;
            // A face name with no matching skin in the skeleton data is ignored and the current
            // skin is kept.
            if (skeleton.Data.Skins.Any(a => a.Name == name)) skeleton.SetSkin(name);
        }

        public void SetAnimationEnable(bool enable)
        {
            // The flag is stored before the animator check, so it takes effect even when no avatar
            // is loaded.
            _isAnimation = enable;
            // アニメーションがない場合は処理を回さない
            if (_animator == null)
            {
                return;
            }

            // 非表示→表示に瞬かせ、スパインを走らせ直す
            _animator.gameObject.SetActive(false);
            _animator.gameObject.SetActive(true);


            // When enabling, the method returns at once. When disabling, it also resets the face
            // to skin_01 and forces one skeleton update so the still pose shows it.
            if (_isAnimation)
            {
                // アニメーションを開始する
                _animator.enabled = true;
                return;
            }
            else
            {
                // アニメーションを止める
                _animator.enabled = false;

                // avatorが持っているスキル名を元に、タグも停止させておく
                string faceStr = ClassCharaPrm.FaceType.skin_01.ToString();
                // No null check here. The code relies on _animator and _skeletonMecanim being set
                // and cleared together, as the loader and ClearSpineObject do.
                Spine.Skeleton skeleton = _skeletonMecanim.skeleton;
                if (skeleton.Data.Skins.Any(a => a.Name == faceStr)) skeleton.SetSkin(faceStr);

            }

            // 停止状態を反映するため、アップデート
            _skeletonMecanim.skeleton.Update(Time.deltaTime);
        }

        public VfxBase CreateLoadVoiceResource(string voiceId)
        {
            // Records the current step in a shared log string before delegating.
            OpeningVfx.OpenningLogStep = "CreateLoadVoiceResource " + voiceId;

            return _leaderVoiceManager.CreateLoadResouceVfx(voiceId);
        }

        public VfxBase PlayVoice(string voiceId, bool forcePlay = false)
        {
            OpeningVfx.OpenningLogStep = "PlayVoice " + voiceId;

            // forcePlay is passed through unchanged to the voice manager.
            return _leaderVoiceManager.CreatePlayVfx(voiceId, forcePlay);
        }

        public VfxBase ShowVoiceMessage(string text)
        {
            return InstantVfx.Create(() =>
            {
                // When watching a battle, the FrontUI layer is set through SetLayer with true;
                // otherwise only the label's root layer is changed.
                if (GameMgr.GetIns().IsWatchBattle)
                {
                    _emotionLabel.SetLayer(LayerMask.NameToLayer("FrontUI"), true);
                }
                else
                {
                    _emotionLabel.layer = LayerMask.NameToLayer("FrontUI");
                }
                _emotionLabel.SetActive(true);
                _emotionLabel.transform.Find("Scale/MessageLabel").GetComponent<UILabel>().text = text;
                // The position is set again on every show, after the label is activated.
                _emotionLabel.transform.position = MessagePosition;
            });
        }

        public VfxBase HideVoiceMessage()
        {
            return InstantVfx.Create(() =>
            {
                _emotionLabel.SetActive(false);
            });
        }

        public VfxBase SetWaiting(bool flag)
        {
            // The flag changes at once, but the label only changes when the returned effect runs.
            IsWaiting = flag;
            return UpdateEnviromentMessage();
        }

        public VfxBase SetRecovery(bool flag)
        {
            IsRecovery = flag;
            return UpdateEnviromentMessage();
        }

        public VfxBase ResetStatusInfo()
        {
            // Clearing both flags makes the next update hide the environment label.
            IsRecovery = false;
            IsWaiting = false;
            return UpdateEnviromentMessage();
        }

        public bool IsWaiting { get; private set; } = false;
        public bool IsRecovery { get; private set; } = false;

        public VfxBase UpdateEnviromentMessage()
        {
            return InstantVfx.Create(() =>
            {
                // Does nothing if the loader has not created the label yet.
                if (_enviromentLabel != null)
                {
                    _enviromentLabel.layer = LayerMask.NameToLayer("FrontUI");
                    var msg = string.Empty;
                    // Recovery takes priority: with both flags set, only Battle_0473 text shows.
                    // With neither set the message is empty and the label is hidden.
                    if (IsRecovery)
                    {
                        msg = Data.SystemText.Get("Battle_0473");
                    }
                    else if (IsWaiting)
                    {
                        msg = Data.SystemText.Get("Battle_0445");
                    }
                    _enviromentLabel.SetActive(msg != string.Empty);
                    _enviromentLabel.transform.Find("Scale/MessageLabel").GetComponent<UILabel>().text = msg;
                    _enviromentLabel.transform.position = MessagePosition;
                }
            });
        }

        public void OutFrame()
        {
            // アニメーションがない場合は処理を回さない
            if (!_isAnimation)
            {
                return;
            }

            _maskOutSprite.gameObject.SetActive(true);
            if (_skeletonMecanim != null)
            {
                // Sorting order 1000 lifts the avatar and the large mask above the frame while
                // popping out; WaitReturnFrame restores the subclass values.
                _skeletonMecanim.gameObject.GetComponent<MeshRenderer>().sortingOrder = 1000;
                _maskOutSprite.sortingOrder = 1000;
            }
            if (_spineObject != null)
            {
                iTween.MoveTo(_spineObject,
                    iTween.Hash(
                        "position", OUT_OF_FRAME_POSITION + _animationTransform.localPosition,
                        "time", 0.3f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutExpo
                    ));
                // All three tweens run for 0.3 s with easeOutExpo, so move, growth and tilt finish
                // together.
                iTween.ScaleTo(_spineObject,
                    iTween.Hash(
                        "scale", _spineEvolveScale,
                        "time", 0.3f,
                        "easetype", iTween.EaseType.easeOutExpo
                    ));
                iTween.RotateTo(_spineObject,
                    iTween.Hash(
                        "rotation", SPINE_EVOLVE_ROTATION,
                        "time", 0.3f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutExpo
                    ));
            }
        }

        public void IntoFrame()
        {
            // Not gated by _isAnimation, so the avatar is pulled back even if animation was turned
            // off after OutFrame.
            BattleCoroutine.GetInstance().StartCoroutine(this.WaitReturnFrame());
        }

        IEnumerator WaitReturnFrame()
        {
            if (_spineObject != null)
            {
                // Returns along the same three channels with easeInExpo, to GetSpinePosition,
                // SPINE_DEFAULT_SCALE and zero rotation.
                iTween.MoveTo(_spineObject,
                    iTween.Hash(
                        "position", GetSpinePosition(),
                        "time", 0.3f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeInExpo
                    ));
                iTween.ScaleTo(_spineObject,
                    iTween.Hash(
                        "scale", SPINE_DEFAULT_SCALE,
                        "time", 0.3f,
                        "easetype", iTween.EaseType.easeInExpo
                    ));
                iTween.RotateTo(_spineObject,
                    iTween.Hash(
                        "rotation", SPINE_DEFAULT_ROTATION,
                        "time", 0.3f,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeInExpo
                    ));
            }
            // Waits the same 0.3 s as the tweens, so the raised sorting order lasts until the
            // avatar is back inside the frame.
            yield return new WaitForSeconds(0.3f);
            if (_skeletonMecanim != null)
            {
                _skeletonMecanim.gameObject.GetComponent<MeshRenderer>().sortingOrder = GetSpineSortingOrder();
                _maskOutSprite.sortingOrder = GetMaskSortingOrder();
            }
            // The outer mask is hidden only after the return, matching its activation at the start
            // of OutFrame.
            _maskOutSprite.gameObject.SetActive(false);
        }

        public float GetCurrentClipTime()
        {
            if (_animator == null)
            {
                // With no avatar the length is reported as 0 seconds.
                return 0;
            }

            // いまかかっているmotionの時間を調べる
            return _animator.GetCurrentAnimatorStateInfo(0).length;
        }

        public bool GetCurrentClipIsName(ClassCharaPrm.MotionType motionType)
        {
            if (_animator == null)
            {
                // With no avatar no motion matches, so false is returned.
                return false;
            }

            // いまかかっているmotionの名前を調べる
            return _animator.GetCurrentAnimatorStateInfo(0).IsName(motionType.ToString());
        }
    }
}
