/*
 * Shows a preview of the first-recharge rewards. It hides all three reward slots, requests the
 * purchase-reward data, and fills the slots inside the response callback. A skin reward goes to
 * slot 1, with its character name and a thumbnail that loads asynchronously. The first two rewards
 * that are not skins go to slots 2 and 3, with their icon and count. Any slot that no reward fills
 * stays hidden.
 */
using Cute;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Zenvalor
{
    public class FirstReChargeTips : MonoBehaviour
    {
        [SerializeField]
        private GameObject _Item1;
        [SerializeField]
        private GameObject _Item2;
        [SerializeField]
        private GameObject _Item3;
        
        [SerializeField]
        private UITexture _Item1Texture;
        [SerializeField]
        private UISprite _Item1Icon;
        [SerializeField]
        private UILabel _Item1Name;
        [SerializeField]
        private UISprite _Item2Icon;
        [SerializeField]
        private UILabel _Item2Num;
        [SerializeField]
        private UISprite _Item3Icon;
        [SerializeField]
        private UILabel _Item3Num;

        [SerializeField]
        private UILabel _txtDesc1;
        [SerializeField]
        private UILabel _txtDesc2;
        [SerializeField]
        private UILabel _txtDesc3;

        private void Awake()
        {
            UpdateData();
        }

        private void UpdateData()
        {
            // Hiding the slots first means only slots filled by the response become visible. If
            // DetailData is null or the reward list is empty, all three stay hidden.
            _Item1.SetActive(false);
            _Item2.SetActive(false);
            _Item3.SetActive(false);
            StartCoroutine(Toolbox.NetworkManager.Connect(new PurchaseRewardTask(),
                resultCode1 =>
                {
                    if (PurchaseRewardTask.DetailData != null)
                    {
                        List<Reward> rewardList = PurchaseRewardTask.DetailData.firstRewardGiftList;
                        // index counts only rewards that are not skins, so a skin never uses up
                        // slot 2 or 3. Example: for [coin, skin, crystal, ticket] the coin goes to
                        // slot 2, the skin to slot 1 and the crystal to slot 3; the ticket is not
                        // shown because index reaches 3.
                        int index = 0;
                        for (int i = 0; i < rewardList.Count; i++)
                        {
                            // Each skin reward writes slot 1, so when there are several skins the
                            // last one in the list sets the name.
                            if (rewardList[i].UserGoodsData.GoodsType == UserGoods.Type.Skin)
                            {
                                _Item1.SetActive(true);
                                _Item1Icon.spriteName = "icon_class_color_02";
                                var charaData = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId((int)rewardList[i].UserGoodsData.Id);
                                // The skin id is formatted with at least two digits and used as
                                // the thumbnail asset name; for example, 7 becomes "07".
                                string path = charaData.skin_id.ToString("00");
                                var mgr = Toolbox.ResourcesManager;

                                // The texture is assigned only after the asset load finishes,
                                // while the name label just below is set at once, so the name can
                                // appear before the thumbnail.
                                StartCoroutine(mgr.LoadAssetAsync(mgr.GetAssetTypePath(path, ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail), () =>
                                {
                                    var t  = mgr.LoadObject<Texture>(mgr.GetAssetTypePath(path, ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail, true));
                                    _Item1Texture.mainTexture = t;
                                    return;
                                }));

                                _Item1Name.text = charaData.chara_name;
                            }
                            else
                            {
                                index++;
                                if(index == 1)
                                {
                                     _Item2.SetActive(true);
                                    _Item2Icon.spriteName = rewardList[i].UserGoodsData.Thumbnail;
                                    _Item2Num.text = rewardList[i].num.ToString();
                                }else if(index == 2)
                                {
                                    _Item3.SetActive(true);
                                    _Item3Icon.spriteName = rewardList[i].UserGoodsData.Thumbnail;
                                    _Item3Num.text = rewardList[i].num.ToString();
                                }
                            }
                        }
                    }
                })
            );
        }
    }
}
