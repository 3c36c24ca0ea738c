/*
 * Drives one entry in a sleeve purchase list. `Init` must run first, because `UpdateUI` loads
 * reward images through the stored `NtSleeveSelection`. `UpdateUI` sets the chosen and purchased
 * markers and the name, then lays the non-ITEM rewards out as a fan of textures. It reuses the
 * existing siblings of `TexSleeve` and clones `TexSleeve` when more are needed. Last, it binds the
 * button's click and drag events to the caller's callbacks.
 */
using DG.Tweening;
using System;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;
using WizardShopCommon;
namespace Wizard
{
    public class NtPurchaseSleeveItem : MonoBehaviour
    {
        public UITexture TexSleeve;//套盒
        public GameObject BtnChange; // ボタン
        public GameObject CurChosen; // 选中状态
        public UILabel TxtName;
        public GameObject isBought;

        /// <summary>
        /// Null until `Init` runs; `UpdateUI` needs it to fetch textures.
        /// </summary>
        NtSleeveSelection mainScript;

        public void Init(NtSleeveSelection script)
        {
            mainScript = script;
        }

        /// <summary>
        /// UIの表示に必要なデータをセット
        /// </summary>
        public void UpdateUI(SleeveProductInfo info ,int curProductID ,Action<int> callback , Action<GameObject , Vector2>  callback1, Action<GameObject> callback2)
        {
            // 现在使用中
            if (curProductID == info.product_id)
            {
                CurChosen.SetActive(true);
            }
            else
            {
                CurChosen.SetActive(false);
            }
            // 购买
            if (info.is_purchased)
            {
                isBought.SetActive(true);
            }
            else
            {
                isBought.SetActive(false);
            }
            // 标题
            TxtName.text = info.saleInfo.name;
            // 套盒
            int temp = TexSleeve.transform.parent.childCount;
            // 隐藏所有套盒
            for (int i = 0; i < temp; i++)
            {
                // `TexSleeve` itself is among the children hidden here, so only the rewards
                // activated below become visible again.
                TexSleeve.transform.parent.GetChild(i).gameObject.SetActive(false);
            }
            // 除去代币的数量
            int shownCount = 0;
            for (int i = 0; i < info.rewardInfoList.Count; i++)
            {
                if (info.rewardInfoList[i].Type != (int)ShopCommonRewardType.ITEM)
                {
                    // This count is used only to decide whether a lone image should stay
                    // unrotated.
                    shownCount++;
                }
            }
            // 显示所有该显示的
            for (int i = 0; i < info.rewardInfoList.Count; i++)
            {
                ShopCommonRewardInfo rewardInfo = info.rewardInfoList[i];
                if (rewardInfo.Type != (int)ShopCommonRewardType.ITEM)
                {
                    GameObject go;
                    // Slots are indexed by reward index, not by visible position, so ITEM entries
                    // leave their slot hidden. `temp` is fixed before cloning, so every index at
                    // or past the original child count clones a new child.
                    if (i < temp)
                    {
                        go = TexSleeve.transform.parent.GetChild(i).gameObject;
                    }
                    else
                    {
                        go = NGUITools.AddChild(TexSleeve.transform.parent.gameObject, TexSleeve.gameObject);
                    }
                    go.SetActive(true);
                    go.name =  i.ToString();
                    // The angle grows in pairs and even indices go negative: i=0 gives -15, i=1
                    // gives 15, i=2 gives -30, i=3 gives 30.
                    int value = ((i / 2) + 1) * 15;
                    if (i % 2 == 0)
                    {
                        value = -value;
                    }
                    // 如果是最后一个且显示的数量是偶数或者就1张，不旋转
                    if ((i == info.rewardInfoList. Count - 1 && i % 2 == 0) || shownCount <= 1)
                    {
                        value = 0;
                    }
                    go.transform.localEulerAngles = new Vector3(0, 0, value);
                    // The x offset mirrors the angle: an image tilted -15 moves 15 right, and an
                    // untilted one stays at x 0.
                    go.transform.localPosition = new Vector3(-value, 0, 0);

                    UITexture tex = go.GetComponent<UITexture>();
                    string path = ShopCommonUtility.GetRewardImagePath(rewardInfo ,true);
                    tex.mainTexture = mainScript.GetTexture(path);
                    // The depth follows the angle, e.g. -15 gives 985 and 15 gives 1015, so
                    // positively tilted images draw above negatively tilted ones.
                    tex.depth = 1000 + value;
                    if (info.is_purchased)
                    {
                        tex.color = UnityEngine.Color.gray;
                    }
                    else
                    {
                        tex.color = UnityEngine.Color.white;
                    }
                }
            }
            // 设置效果
            UIEventListener.Get(BtnChange).onClick = (GameObject a) =>
            {
                callback.Invoke(info.product_id);
            };
            //设置效果
            UIEventListener.Get(BtnChange).onDrag = (GameObject btn , Vector2 vec)=>
            {
                callback1.Invoke(btn, vec);
            };
            UIEventListener.Get(BtnChange).onDragEnd = (GameObject btn) =>
            {
                callback2.Invoke(btn);
            };
        }
    }
}
