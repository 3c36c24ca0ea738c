/*
 * Shows a chant count label on an in-play field card. Negative counts are shown as 0, and nothing
 * is registered for other views or for cards not in play. If the card has no icon yet, a parallel
 * group loads the label prefab. In a separate instant step it builds the icon under the card wrap
 * and stores it on the view. Otherwise a single step rewrites the existing label and reactivates
 * it.
 */
namespace Wizard.Battle.View.Vfx
{
    using UnityEngine;
    using Wizard.Battle.Resource;

    /// <summary>
    /// 詠唱数表示演出
    /// </summary>
    public class ShowChantCountVfx : VfxWithLoadingSequential
    {
        /// <summary>
        /// 詠唱数アイコンのプレハブのファイルパス
        /// </summary>
        private static readonly string ICON_PREFAB_PATH
            = "UI/Battle/ChantCountLabel";

        /// <summary>
        /// 詠唱数表示演出
        /// </summary>
        /// <param name="card">詠唱対象カード</param>
        /// <param name="count">詠唱数</param>
        /// <param name="resourceMgr"></param>
        public ShowChantCountVfx(
            BattleCardBase card,
            int count,
            IBattleResourceMgr resourceMgr
        )
        {
            if (count < 0)
            {
                count = 0;
            }

            var fieldView = card.BattleCardView as FieldBattleCardView;
            if (fieldView == null || !card.IsInplay)
            {
                return;
            }

            //Chantカウントを初回表示する場合
            if (fieldView.ChantCountIcon == null)
            {
                var directlyVfx = ParallelVfxPlayer.Create();

                // ラベルのプレハブを読み込む
                directlyVfx.Register(InstantVfx.Create(() =>
                {
                    GameMgr.GetIns().GetPrefabMgr().Load(ICON_PREFAB_PATH);
                }));

                // 読み込み直下に処理があると同期的に処理されてしまうため一呼吸入れる
                directlyVfx.Register(InstantVfx.Create(() =>
                {
                    // Checked again at play time because the icon may have been created between
                    // construction and this step, in which case only the text is updated.
                    if (fieldView.ChantCountIcon == null)
                    {
                        var cardTemplate = card.BattleCardView.GameObject.GetComponent<CardTemplate>();

                        // Without a CardTemplate nothing is created and ChantCountIcon stays null,
                        // so a later call takes the creation branch again.
                        if (cardTemplate != null)
                        {
                            var chantCountIcon = NGUITools.AddChild(fieldView.ChantCountIcon, GameMgr.GetIns().GetPrefabMgr().Get(ICON_PREFAB_PATH));

                            chantCountIcon.SetActive(true);

                            // z軸を手前に表示
                            var attackLabelTemp = cardTemplate.CardWrapObjTemp;

                            // After reparenting, local position, scale and rotation are set
                            // explicitly, so the icon's placement comes from these values rather
                            // than from the prefab.
                            chantCountIcon.transform.parent = attackLabelTemp.transform;
                            chantCountIcon.transform.localPosition = new Vector3(21.5f, -20, -0.1f);
                            chantCountIcon.transform.localScale = new Vector3(1, 1, 1);
                            chantCountIcon.transform.localRotation = Quaternion.Euler(0, 0, 0);

                            // The label text lives on the icon's first child.
                            chantCountIcon.transform.GetChild(0)
                              .GetComponent<UILabel>()
                              .text = count.ToString();

                            // Storing the icon sends later calls into the update path.
                            fieldView.ChantCountIcon = chantCountIcon;
                        }
                    }
                    else
                    {
                        //詠唱数更新
                        var chantCountIcon = fieldView.ChantCountIcon;

                        chantCountIcon.transform.GetChild(0)
                              .GetComponent<UILabel>()
                              .text = count.ToString();

                        chantCountIcon.SetActive(true);
                    }
                }));
                RegisterToMainVfx(directlyVfx);
            }
            else
            {
                var directlyVfx = InstantVfx.Create(() =>
                {
                    var chantCountIcon = fieldView.ChantCountIcon;

                    chantCountIcon.transform.GetChild(0)
                          .GetComponent<UILabel>()
                          .text = count.ToString();

                    // Reactivation matters because RemoveChantCountVfx hides the icon with
                    // SetActive(false).
                    chantCountIcon.SetActive(true);
                });

                RegisterToMainVfx(directlyVfx);
            }
        }
    }
}
