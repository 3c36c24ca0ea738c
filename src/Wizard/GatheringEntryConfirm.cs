/*
 * Shows a confirmation dialog for joining a gathering that was found by ID, and sends the entry
 * request. StartConfirm keeps the object hidden while the owner's assets load, then puts it into a
 * dialog whose main button leads to OnClickEntryButton. That button either sends the entry at once
 * or, under deck-only rules, goes through deck selection first. The static members work without an
 * instance, and both entry paths end in OnSuccessEntry. Asset paths collected here are released as
 * a group when the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

using Cute;

namespace Wizard
{
    using static Cute.Toolbox;
    /// <summary>
    /// ギャザリング参加確認画面
    /// </summary>
    public class GatheringEntryConfirm : MonoBehaviour
    {
        /// <summary>
        /// Paths of the owner assets loaded for this dialog; OnDestroy removes them as one group
        /// and then clears the list.
        /// </summary>
        private List< string > _loadedResourceList = new List< string >();

        [SerializeField]
        private GatheringRuleView _ruleView = null;

        [SerializeField]
        private UserPlateBase _ownerPlate = null;

        private GatheringInfo _info = null;

        private void Start()
        {
        }

        private void OnDestroy()
        {
            if( _loadedResourceList.Count > 0 )
            {
                ResourcesManager.RemoveAssetGroup( _loadedResourceList );
                _loadedResourceList.Clear();
            }
        }

        public void StartConfirm( GatheringGetInfoTask task )
        {
            // Stays hidden until the asset group finishes loading; the completion callback
            // re-activates it and builds the dialog.
            gameObject.SetActive( false );

            _info = task.Info;
            _ruleView.SetGatheringInfo( task.Info );
            GatheringUserInfo owner_info = _info.OwnerInfo;

            // 持ってるアセットを読み込み
            _loadedResourceList.AddRange( owner_info.GetUserAssetPathList() );

            // The coroutine runs on the UIManager instance rather than on this object, because
            // Unity cannot start a coroutine on an inactive GameObject.
            UIManager.GetInstance().StartCoroutine(
                ResourcesManager.LoadAssetGroupAsync(
                    _loadedResourceList
                    ,delegate()
                    {
                        gameObject.SetActive( true );
                        DialogBase dialog = UIManager.GetInstance().CreateDialogClose( false );
                        dialog.SetObj( gameObject );
                        dialog.SetSize( DialogBase.Size.M );
                        dialog.SetButtonLayout( DialogBase.ButtonLayout.BlueBtn_CancelBtn );
                        dialog.SetButtonText( Data.SystemText.Get( "Gathering_Join_0003" ) );
                        dialog.SetTitleLabel( Data.SystemText.Get( "Gathering_Menu_0002" ) );

                        dialog.onPushButton1 = delegate()
                        {
                            OnClickEntryButton();
                        };

                        // The owner plate is filled only after the owner's assets have finished
                        // loading.
                        _ownerPlate.InitializeSimplePlate( owner_info );
                    }
                    ,true
                )
            );
        }

        private void OnClickEntryButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );

            // Deck-only rules route through an extra confirmation and then ShowDeckListDialog.
            // Otherwise the entry task below is sent with the gathering ID alone.
            if( _info.Rule.IsEntryDeckOnly )
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose( false );
                dialog.SetButtonLayout( DialogBase.ButtonLayout.BlueBtn_CancelBtn );
                dialog.SetTitleLabel( Data.SystemText.Get( "Gathering_0025" ) );
                dialog.SetText( Data.SystemText.Get( "Gathering_Join_0007" ), false );       // 確認ダイアログを追加
                dialog.SetButtonText( Data.SystemText.Get( "Gathering_0022" ) );

                dialog.onPushButton1 = delegate()
                {
                    ShowDeckListDialog( _info );
                };
                return;
            }

            var task = new GatheringEntryTask();
            task.SetParameter( _info.Id );
            UIManager.GetInstance().StartCoroutine(
                NetworkManager.Connect(
                    task
                    ,delegate( NetworkTask.ResultCode code )
                    {
                        OnSuccessEntry();
                    }
                    ,null
                    ,null
                    ,true
                    ,false
                    ,true
                    ,true
                )
            );
        }

        public static void ShowDeckListDialog( GatheringInfo info )
        {
            // This static flag is set before the deck dialog is created; nothing in this class
            // reads it.
            DeckListMenuUI.ntIsGathering = true;
            string get_text = Data.SystemText.Get( "Gathering_0026" );
            // The number of decks to pick comes from the battle rule. The chosen list is
            // forwarded, together with the gathering, to EntryGathering.
            MultiDeckSelectDialog.Create( RoomMatch.RoomConnectController.RuleSelectDeckCount( info.Rule.BattleParameterInstance.Rule ), info.Rule.BattleParameterInstance.DeckFormat, get_text ).OnDecide = delegate ( List< DeckData > deckList )
            {
                EntryGathering( deckList, info );
            };
        }

        /// <summary>デッキを選んで参加</summary>
        public static void EntryGathering( List< DeckData > deckList, GatheringInfo info )
        {
            var task = new GatheringEntryTask();
            // Unlike the ID-only entry in OnClickEntryButton, this request carries the selected
            // decks.
            task.SetParameter( info.Id, deckList );
            
            UIManager.GetInstance().StartCoroutine(
                Cute.Toolbox.NetworkManager.Connect(
                    task
                    ,( Cute.NetworkTask.ResultCode code ) =>
                    {
                        OnSuccessEntry();
                    }
                    ,null   // エラーハンドリング 汎用で行う
                    ,null   // リトライ処理　汎用で行う
                    ,true
                    ,false
                    ,true
                    ,true
                )
            );
        }

        /// <summary>ギャザリングに参加した時</summary>
        public static void OnSuccessEntry()
        {
            // The latest-read chat marker is reset before the view switches to the gathering
            // scene.
            GatheringChat.ResetLatestReadChatMessageId();

            UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.Gathering );
        }
    }
}
