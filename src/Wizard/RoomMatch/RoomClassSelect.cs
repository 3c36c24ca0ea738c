using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// The class choice of a two-pick room's draft: the choice is sent to the server, which offers
    /// the first cards; a watcher only sees the choice.
    /// </summary>
    public class RoomClassSelect : TwoPickClassSelectBase
    {
        /// <summary>The room is watched, not played: nothing is chosen here.</summary>
        public bool isWatch;
        public UIBase UIBase;

        protected override GameObject GetUIBaseGameObject()
        {
            return ParentObject;
        }

        protected override List<string> GetLoadAssetList()
        {
            return LoadAssetList;
        }

        protected override void SetBackButton()
        {
            if (_topBar != null)
            {
                _topBar.SetBackButtonEvent(GetUIBaseGameObject(), UIManager.ViewScene.MyPage, null);
            }
        }

        /// <summary>The candidates of a room come as class ids, with no chosen class kept by the server.</summary>
        protected override Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateClass GetClassInfo()
        {
            return null;
        }

        /// <summary>Nor a chosen chaos leader: the colosseum's is not the room's.</summary>
        protected override Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos GetChaosInfo()
        {
            return null;
        }

        /// <summary>The choice is sent to the server (and told the other side), then the callback named runs (a watcher sends none).</summary>
        protected override void ConnectTask(GameObject sendObj, string msg, int classId)
        {
            if (isWatch)
            {
                UIManager.GetInstance().closeInSceneLoading();
                return;
            }
            (RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn).Send2PickSelectClassAPIAfterEmit(classId, () => sendObj.SendMessage(msg));
        }

        protected override string GetChaosDeckDesc(int chaosId)
        {
            return ChaosUtil.GetDeckDesc(chaosId);
        }

        /// <summary>Shows or hides the title of the choice.</summary>
        public void TitleObjectEnable(bool isEnable)
        {
            if (_viewData != null && _viewData.TitleObj != null)
            {
                _viewData.TitleObj.gameObject.SetActive(isEnable);
            }
        }

        /// <summary>The class is chosen: the choice gives way to the card picks.</summary>
        public void GotoCardSelect()
        {
            gameObject.SetActive(false);
        }
    }
}
