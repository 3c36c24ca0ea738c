/*
 * Supplies the player-side values for ClassCharacterBase, in the same shape as the enemy variant
 * but for a figure seen from the front. The back panel, mask image and spine scale stay unflipped,
 * apart from the shared correction factor. Chara and skin ids come from the data manager's player
 * accessors. SetUpAnchor pins the widget near the bottom of Battle3DContainer and moves it up on
 * iPhone X.
 */
using UnityEngine;
using Wizard.Battle.Model;

namespace Wizard.Battle.Player.ClassCharacter
{
    /// <summary>
    /// プレイヤー用クラスキャラクターの表示を担当するクラス
    /// </summary>
    public class PlayerClassCharacter : ClassCharacterBase
    {
        private readonly float ScreenWidthFraction = 0.5f; // 吹き出しを表示する横幅
        private readonly float ScreenHeightFraction = 0.04f; // 吹き出しを表示する縦幅
        private readonly UnityEngine.Vector3 WIDGET_POSITION = new UnityEngine.Vector3(0f, -460f, 30f);      // バトル画面に配置したWidgetの位置=アンカー位置
        private readonly int WIDGET_OFFSET_BOTTOM = 71;                                                     // バトル画面に配置したWidgetの位置=アンカー位置
        private readonly int WIDGET_OFFSET_TOP = 171;                                                     // バトル画面に配置したWidgetの位置=アンカー位置


        /// <summary>
        /// On iPhone X the bubble sits at 6% of the screen height instead of ScreenHeightFraction's
        /// 4%. On a 1000-pixel-high screen that gives y 60 rather than 40, with x at half the width
        /// either way.
        /// </summary>
        protected override UnityEngine.Vector3 MessagePosition => UIManager.IsIphoneX ?
             UIManager.GetInstance().getCamera().ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Screen.width * ScreenWidthFraction, UnityEngine.Screen.height * 0.06f, 0)) :
             UIManager.GetInstance().getCamera().ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Screen.width * ScreenWidthFraction, UnityEngine.Screen.height * ScreenHeightFraction, 0));

        protected override string GetTagName()
        {
            return "Player";
        }

        /// <summary>
        /// 裏面パネルの回転を調整する
        /// PlayerのClassCharacterは手前に表示するので回転補正不要
        /// </summary>
        protected override UnityEngine.Quaternion ConvertBackPanelRotation(UnityEngine.Quaternion originalRotation)
        {
            // Returned unchanged, unlike the enemy side's fixed rotation.
            return originalRotation;
        }

        protected override UnityEngine.Vector3 GetPosition()
        {
            return Global.CLASS_BATTLE_POSITION_PLAYER;
        }

        protected override void SetUpAnchor(GameObject o)
        {

            o.transform.localPosition = WIDGET_POSITION;

            var w = o.AddComponent<UIWidget>();

            // Both anchors are at relative 0 on the container, so each absolute offset counts from
            // its bottom edge. The widget spans from 71 to 171 pixels up, 100 pixels tall.
            w.bottomAnchor.relative = 0;
            w.bottomAnchor.absolute = WIDGET_OFFSET_BOTTOM;

            var backGround = BattleManagerBase.GetIns().Battle3DContainer.transform;
            w.bottomAnchor.target = backGround;
            w.topAnchor.target = backGround;

            w.topAnchor.relative = 0;
            w.topAnchor.absolute = WIDGET_OFFSET_TOP;

            // iPhoneXの場合、ノッチ分ずらす
            if (UIManager.IsIphoneX)
            {
                // Both edges move up 18 pixels, to 89 and 189, so the height stays 100.
                w.bottomAnchor.absolute = 89;
                w.topAnchor.absolute = 189;
            }
        }

        /// <summary>
        /// Only reparents the PP panel. There is no status-panel step here as there is on the enemy
        /// side.
        /// </summary>
        protected override void AttachOtherUI(UnityEngine.GameObject o)
        {
            // PPパネルの接続
            BattleManagerBase.GetIns().BattlePlayer.BattleView.EpPanel.transform.parent = o.transform;
        }

        protected override UnityEngine.Vector3 GetSpinePosition()
        {
            return new UnityEngine.Vector3(0f, -0.02f, 0.17f);
        }

        protected override UnityEngine.Vector3 GetMaskImagePosition()
        {
            return new UnityEngine.Vector3(0f, 0.12f, 0);
        }

        protected override UnityEngine.Vector3 GetShieldPosition()
        {
            return new UnityEngine.Vector3(2.00f, 1.70f, 0f);
        }

        protected override UnityEngine.Vector3 GetLifeIconPosition()
        {
            return new UnityEngine.Vector3(0, 0, 0.10f);
        }

        protected override string GetTextureName()
        {
            return "mt_Encampment_Chara_1";
        }

        protected override UnityEngine.Quaternion GetMaskImageRotation()
        {
            return UnityEngine.Quaternion.identity;
        }

        /// <summary>
        /// スパインの左右を反転させる
        /// PlayerのClassCharacterは手前に表示するので反転不要
        /// </summary>
        protected override UnityEngine.Vector3 ConvertSpineScale(UnityEngine.Vector3 originalScale)
        {
            // Uniform scale with no x negation, in every case.
            return originalScale * SPINE_CORRECTION_SCALE;
        }

        protected override int GetSpineSortingOrder()
        {
            // -2 for both spine and mask, against the enemy's -1.
            return -2;
        }

        protected override int GetMaskSortingOrder()
        {
            return -2;
        }

        /// <summary>
        /// エモートラベルのdepthを取得する
        /// </summary>
        protected override int GetEmoteLabelDepth()
        {
            // Depth 42, against 0 on the enemy side.
            return 42;
        }

        protected override int GetCharaId()
        {
            // Read through the data manager's player accessors on each call, not cached.
            return GameMgr.GetIns().GetDataMgr().GetPlayerCharaId();
        }

        protected override int GetSkinId()
        {
            return GameMgr.GetIns().GetDataMgr().GetPlayerSkinId();
        }

        /// <summary>
        /// CharaEffectをマスクするStencilを取得する
        /// </summary>
        protected override int GetStencil()
        {
            // Stencil 3 here, while the enemy uses 2.
            return 3;
        }

        /// <summary>
        /// クラスアイコンの位置を取得する
        /// </summary>
        protected override UnityEngine.Vector3 GetJobIconPosition()
        {
            return new UnityEngine.Vector3(2.10f, 0.35f, 0.10f);
        }
        protected override UnityEngine.Vector3 GetJobIconScale()
        {
            return new UnityEngine.Vector3(0.035f, 0.035f, 1f);
        }

        protected override bool IsPlayer()
        {
            return true;
        }

        protected override UnityEngine.Vector3 GetJobIconInnerScale()
        {
            return new UnityEngine.Vector3(0.28f,0.28f,1f);
        }

        protected override UnityEngine.Vector3 GetJobIconInnerPosition()
        {
            return new UnityEngine.Vector3(-1.75f,0.9f, 0f);
        }
    }
}
