/*
 * Fills a reward-tip panel with one reward's icon, name line and source text. Awake attaches the
 * ResourceHandler that the icon loads in UpdateData and SetTexture register with, so Awake must
 * run before either is called. UpdateData picks a loading path from the reward type and then
 * copies outputPath from a matching ZenvalorItemData into _tips. SetDetph lets the dialog that
 * hosts this panel set its panel depth.
 */
namespace Zenvalor
{
    using System;
    using UnityEngine;
    using Wizard;

    /// <summary>
    /// Reward tip dialog content. It shows one reward's icon, name and amount, and the source text
    /// from the matching ZenvalorItemData.
    /// </summary>
    public class DialogTaskAwardTips : MonoBehaviour
    {
        [SerializeField]
        public UILabel _name;
        [SerializeField] public UILabel _tips;
        [SerializeField] public UITexture _texIcon;
        private ResourceHandler _resourceHandler;

        private void Awake()
        {
            // AddMissingComponent returns an existing ResourceHandler on this object if there is
            // one, so a second handler is never added.
            this._resourceHandler = NGUITools.AddMissingComponent<ResourceHandler>(base.gameObject);
        }

        /// <summary>
        /// Each reward type takes one of three paths: type 4 looks its item up by reward_id, type
        /// 0xfe uses the exchange-ticket texture, and all other types are cast to UserGoods.Type.
        /// If no ZenvalorItemData matches, _tips keeps its prefab text.
        /// </summary>
        public void UpdateData(int reward_type, long reward_id, int reward_number)
        {
            bool isTicket = reward_type == 4;
            bool isExchangeTicket = reward_type == 0xfe;
            if (isTicket)
            {
                Wizard.Item item = Wizard.Data.Master.ItemList.Find(d => d.UserGoodsId == reward_id);
                if (item != null)
                {
                    // When no Item matches reward_id, _name is not set on this line and only
                    // SetTicket receives the label.
                    this._name.text = item.name + "x" + reward_number;
                }
                // The ticket path matches ZenvalorItemData by item_id, while the other two paths
                // match by type.
                ZenvalorItemData data = DialogTaskMgr.GetInstance().GetTicketData(reward_id);
                if (data != null)
                {
                    this._tips.text = data.outputPath;
                }
                ReceiveReward.SetTicket(reward_id, reward_number, this._texIcon, this._name, this._resourceHandler);
            }
            else if (isExchangeTicket)
            {
                // reward_number is widened to long for this call only.
                ReceiveReward.SetExchangeTicketTexture(reward_id, (long)reward_number, this._texIcon, this._name, this._resourceHandler);
                ZenvalorItemData itemDataByType = DialogTaskMgr.GetInstance().GetItemDataByType(reward_type);
                if (itemDataByType != null)
                {
                    this._tips.text = itemDataByType.outputPath;
                }
            }
            else
            {
                // The cast does not check that reward_type is a defined UserGoods.Type value, so
                // any other int reaches SetTexture and getTitle as it is.
                ReceiveReward.SetTexture((UserGoods.Type)reward_type, this._texIcon, this._resourceHandler);
                this._name.text = ReceiveReward.getTitle((UserGoods.Type)reward_type, reward_id, reward_number);
                ZenvalorItemData itemDataByType = DialogTaskMgr.GetInstance().GetItemDataByType(reward_type);
                if (itemDataByType != null)
                {
                    this._tips.text = itemDataByType.outputPath;
                }
            }
        }

        /// <summary>
        /// Registers the unresolved asset path (last argument false) with the handler, and the
        /// callback resolves the path again with true to load the Texture into tex.
        /// </summary>
        public void SetTexture(string fileName, UITexture tex)
        {
            string assetTypePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(fileName, Cute.ResourcesManager.AssetLoadPathType.Item, false);
            this._resourceHandler.Add(assetTypePath, () => {
                string path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(fileName, Cute.ResourcesManager.AssetLoadPathType.Item, true);
                tex.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false);
            });
        }

        /// <summary>
        /// Depth changes only when a UIPanel sits on this same object; otherwise the call does
        /// nothing.
        /// </summary>
        public void SetDetph(int depth)
        {
            UIPanel panel = base.transform.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.depth = depth;
            }
        }
    }
}
