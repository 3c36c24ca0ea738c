/*
 * Class information panel for one side: LoadResources under a parent for player or enemy,
 * SetUpEvent binds a player, then show, hide, selection and touch toggles apply.
 */
using UnityEngine;

using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.UI
{
    public interface IClassInfomationUI
    {
        void ShowInfomation( bool playEffect = true );
        void HideInfomation();

        void HideOtherInfomation();

        VfxBase LoadResources( Transform parent , bool isPlayer );
        void SetUpEvent( BattlePlayerBase player );
        void Recovery();

        UnityEngine.GameObject GetInfomationUI();

        // 選択中かどうかを設定
        void SetIsSelect( bool flg );

        // キャラ情報UIがタッチ可能かどうか
        void SetTouchable( bool flg );
    }
}
