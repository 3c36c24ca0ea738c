using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// The class choice of a two-pick room's draft. The choice is the room's (DecideAction sends
    /// it to the other side), so no request is made here; a watcher only sees the choice.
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

        /// <summary>The choice needs no request: the callback named runs at once (a watcher's does not).</summary>
        protected override void ConnectTask(GameObject sendObj, string msg, int classId)
        {
            if (isWatch)
            {
                UIManager.GetInstance().closeInSceneLoading();
                return;
            }
            sendObj.SendMessage(msg);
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
