/*
 * Drives one entry in a sleeve selection list: it loads the sleeve texture for `id` through the
 * card manager, sets the chosen and in-use markers by comparing `id` with `curID` and `usingID`,
 * and binds the button's click and drag events to the caller's callbacks.
 */
using DG.Tweening;
using System;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.SleevePurchase;
using WizardShopCommon;
namespace Wizard
{
    public class NtSelectSleeveItem : MonoBehaviour
    {
        public UITexture texCard;//クエストカード
        public GameObject BtnChange; // ボタン
        public GameObject CurChosen; // 选中状态
        public GameObject Curused;//当前使用

        NtSleeveSelection mainScript;

        public void Init(NtSleeveSelection script)
        {
            mainScript = script;
        }

        /// <summary>
        /// UIの表示に必要なデータをセット
        /// </summary>
        public void UpdateUI(long id, long curID, long usingID, Action<long> callback, Action<GameObject, Vector2> callback1, Action<GameObject> callback2)
        {
            // 墙纸
            ToolboxGame.UIManager.getUIBase_CardManager().SetSleeveTexture(texCard, id);

            // 现在使用中
            if (curID == id)
            {
                CurChosen.SetActive(true);
            }
            else
            {
                CurChosen.SetActive(false);
            }
            //使用中
            if (usingID == id)
            {
                Curused.SetActive(true);
            }
            else
            {
                Curused.SetActive(false);
            }

            // 设置效果
            UIEventListener.Get(BtnChange).onClick = (GameObject a) =>
            {
                callback.Invoke(id);
            };
            //设置效果
            UIEventListener.Get(BtnChange).onDrag = (GameObject btn, Vector2 vec) =>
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
