/*
 * Supplies the enemy-side values that ClassCharacterBase asks for through its overrides: world
 * position, tag, texture, offsets, sorting orders, stencil, and the chara and skin ids read from
 * the data manager. The enemy figure is shown from its back, so the back panel, mask image and
 * spine are turned or mirrored where the player's are left as they are. Loading runs the base
 * loading first and then resizes the figure's collider. SetUpAnchor places the widget against the
 * battle camera, and AttachOtherUI moves the PP panel under it.
 */
using UnityEngine;
using Wizard.Battle.View.Battle;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Player.ClassCharacter
{
    /// <summary>
    /// エネミー用クラスキャラクターの表示を担当するクラス
    /// </summary>
    public class EnemyClassCharacter : ClassCharacterBase
    {
        /// <summary>
        /// Local offset handed to ChangePPPanelParent when the status panel is an
        /// EnemyStatusPanelControl.
        /// </summary>
        private readonly UnityEngine.Vector3 PP_PANEL_POSITION = new Vector3(0f, -34.22f, -39.25f);
        private readonly UnityEngine.Vector3 WIDGET_POSITION = new UnityEngine.Vector3(0, 490, 30f);    // バトル画面に配置したWidgetの位置=アンカー位置
        private readonly int WIDGET_OFFSET_TOP = -1162;                                                   // バトル画面に配置したWidgetの位置=アンカー位置
        private readonly int WIDGET_OFFSET_BOTTOM = 195;                                                  // バトル画面に配置したWidgetの位置=アンカー位置

        private readonly float ScreenHeightFraction = 0.75f; // 吹き出しを表示する縦幅比
        private readonly float ScreenWidthFraction = 0.5f; // 吹き出しを表示する横幅比
        public override VfxBase CreateLoadResouceVfx()
        {
            // The collider tweak is deferred inside an InstantVfx. It runs when the sequence plays
            // it, after the base loading step registered ahead of it, not when this method
            // returns.
            var v = SequentialVfxPlayer.Create();
            v.Register(base.CreateLoadResouceVfx());

            // 相手のキャラのColliderのサイズを調整する
            v.Register(InstantVfx.Create(() =>
            {
                // Transform.Find returns null when no child is named Collider, so this step needs
                // that child, with a BoxCollider on it.
                var entryObject = GameObject.transform.Find("Collider").gameObject;
                var boxCollider = entryObject.GetComponent<BoxCollider>();
                // Sets an absolute size, so any size set before is overwritten rather than scaled.
                boxCollider.size = new Vector3(3.8f, 3.9f, 0.2f);
            }));
            return v;

        }

        /// <summary>
        /// Speech-bubble anchor: the screen point at half the width and three quarters of the
        /// height, turned into a world point by the UI camera. On a 1920 by 1080 screen that is
        /// pixel (960, 810). It is recomputed on every read.
        /// </summary>
        protected override UnityEngine.Vector3 MessagePosition =>
            UIManager.GetInstance().getCamera().ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Screen.width * ScreenWidthFraction, UnityEngine.Screen.height*ScreenHeightFraction, 0));

        protected override string GetTagName()
        {
            return "Enemy";
        }

        /// <summary>
        /// 裏面パネルの回転を調整する
        /// EnemyのClassCharacterは裏面から表示するので180度裏返しが必要
        /// </summary>
        protected override UnityEngine.Quaternion ConvertBackPanelRotation(UnityEngine.Quaternion originalRotation)
        {
            // The incoming rotation is ignored, and this one fixed rotation is returned every
            // time.
            return UnityEngine.Quaternion.Euler(0, -180f, 180f);
        }

        protected override UnityEngine.Vector3 GetPosition()
        {
            return Global.CLASS_BATTLE_POSITION_ENEMY;
        }

        protected override void SetUpAnchor(GameObject o)
        {
            o.transform.localPosition = WIDGET_POSITION;

            // NGUI anchors count relative 1 as the target's top edge and 0.5 as its vertical
            // middle, with absolute as a pixel offset from there. The top edge therefore sits 1162
            // pixels below the top of the camera's view, and the bottom edge 195 pixels above its
            // middle.
            var w = o.AddComponent<UIWidget>();
            w.topAnchor.relative = 1;
            w.topAnchor.absolute = WIDGET_OFFSET_TOP;

            // Both anchors target the Camera child of Battle3DContainer.
            var camera = BattleManagerBase.GetIns().Battle3DContainer.transform.Find("Camera");
            w.topAnchor.target = camera;

            w.bottomAnchor.target = camera;
            w.bottomAnchor.relative = 0.5f;
            w.bottomAnchor.absolute = WIDGET_OFFSET_BOTTOM;

        }


        protected override void AttachOtherUI(UnityEngine.GameObject o)
        {
            // PPパネルの接続
            BattleManagerBase.GetIns().BattleEnemy.BattleView.EpPanel.transform.parent = o.transform;

            // EnemyのPPパネルは階層下に移動して表示させる
            // （BOSSの場合、左上に表示したいが、パネル自体の階層が低いためマスクされる。）
            // HPパネルのマスクは、CharacterCameraまで。PPパネルは、表示している階層全体でマスクされる。
            // そのため、PPパネルを階層階層下に移すことで、ボス以外はパネルが切れてしまうことになるため対策としてこのようにしている。
            var statusPanel = BattleManagerBase.GetIns().BattleEnemy.StatusPanelControl;
            // Only an EnemyStatusPanelControl moves the PP panel a second time, to
            // PP_PANEL_POSITION under o. For any other status panel it stays where the reparenting
            // above left it.
            if (statusPanel is EnemyStatusPanelControl enemyStatusPanelControl)
            {
                enemyStatusPanelControl.ChangePPPanelParent(o.transform, PP_PANEL_POSITION);
            }
        }

        protected override UnityEngine.Vector3 GetSpinePosition()
        {
            return new UnityEngine.Vector3(0f, -0.36f, 0.17f);
        }

        protected override UnityEngine.Vector3 GetMaskImagePosition()
        {
            return new UnityEngine.Vector3(0f, 0.04f, 0f);
        }

        protected override UnityEngine.Vector3 GetShieldPosition()
        {
            return new UnityEngine.Vector3(1.86f, 0.48f, 0f);
        }

        protected override UnityEngine.Vector3 GetLifeIconPosition()
        {
            return new UnityEngine.Vector3(0f, 0f, 0.10f);
        }

        protected override string GetTextureName()
        {
            return "mt_Encampment_Chara_1_Rev";
        }

        protected override UnityEngine.Quaternion GetMaskImageRotation()
        {
            // A 180-degree Z turn, the same Z turn that ConvertBackPanelRotation applies.
            var rotation = new Vector3(0, 0, 180f);
            return UnityEngine.Quaternion.Euler(rotation);
        }

        /// <summary>
        /// スパインの左右を反転させる
        /// EnemyのClassCharacterは裏面から表示するので反転が必要
        /// </summary>
        protected override UnityEngine.Vector3 ConvertSpineScale(UnityEngine.Vector3 originalScale)
        {
            // The spine is mirrored unless the reverse flag is exactly 1; either way it gets the
            // correction factor, as the player's does.
            if (GameMgr.GetIns().GetDataMgr().GetEnemyBattleSkillReverse() != 1)
            {
                // Only x is negated, so (1, 1, 1) with a correction of c becomes (-c, c, c).
                return new UnityEngine.Vector3(
                    -originalScale.x * SPINE_CORRECTION_SCALE,
                    originalScale.y * SPINE_CORRECTION_SCALE,
                    originalScale.z * SPINE_CORRECTION_SCALE
                    );
            }

            return originalScale * SPINE_CORRECTION_SCALE;
        }

        protected override int GetSpineSortingOrder()
        {
            // Here it is -1, against -2 on the player side. GetMaskSortingOrder keeps the same
            // pair.
            return -1;
        }

        protected override int GetMaskSortingOrder()
        {
            return -1;
        }

        /// <summary>
        /// エモートラベルのdepthを取得する
        /// </summary>
        protected override int GetEmoteLabelDepth()
        {
            // Depth 0, against 42 for the player's emote label.
            return 0;
        }

        protected override int GetCharaId()
        {
            return GameMgr.GetIns().GetDataMgr().GetEnemyCharaId();
        }

        protected override int GetSkinId()
        {
            return GameMgr.GetIns().GetDataMgr().GetEnemySkinId();
        }

        /// <summary>
        /// CharaEffectをマスクするStencilを取得する
        /// </summary>
        protected override int GetStencil()
        {
            // Stencil 2 on this side and 3 on the player side, so the two never coincide.
            return 2;
        }

        /// <summary>
        /// クラスアイコンの位置を取得する
        /// </summary>
        protected override UnityEngine.Vector3 GetJobIconPosition()
        {
            return new UnityEngine.Vector3(1.95f, -0.9f, 0.10f);
        }
        protected override UnityEngine.Vector3 GetJobIconScale()
        {
            return new UnityEngine.Vector3(0.035f, 0.035f, 1);
        }

        protected override bool IsPlayer()
        {
            return false;
        }

        protected override UnityEngine.Vector3 GetJobIconInnerScale()
        {
            return new UnityEngine.Vector3(0.28f,0.28f,1f);
        }

        protected override UnityEngine.Vector3 GetJobIconInnerPosition()
        {
            return new UnityEngine.Vector3(-1.9f,1.2f, 0f);
        }
    }
}
