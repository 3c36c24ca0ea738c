/*
 * Fills one row of a guild list: emblem, name, member count, activity type, join condition, and
 * one or two buttons. SetLayout chooses one or two buttons and re-anchors the member count and
 * join condition labels to the leftmost visible button. SetRightButton and SetLeftButton replace a
 * button's label and handler and grey it out when it is disabled. SetGuildInfoText writes the
 * guild's data into the labels.
 */
using Cute;
using System;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Guild;

namespace Wizard
{
    public class GuildListPlate : MonoBehaviour
    {
        [SerializeField] private UITexture _textureEmblem;
        [SerializeField] private UILabel _labelGuildName;
        [SerializeField] private UILabel _labelMemberNum;
        [SerializeField] private UILabel _labelActivityType;
        [SerializeField] private UILabel _labelJoinCondition;

        [SerializeField] private UIButton _btnRight;
        [SerializeField] private UILabel _labelRightButton;

        [SerializeField] private UIButton _btnLeft;
        [SerializeField] private UILabel _labelLeftButton;

        public enum PlateLayout
        {
            ONE_BUTTON,
            TWO_BUTTON
        };

        /// <summary>
        /// Both labels keep their left and right anchors on the same button, so they sit beside
        /// whichever button is leftmost in the chosen layout.
        /// </summary>
        public void SetLayout(PlateLayout layout)
        {
            switch(layout)
            {
                case PlateLayout.ONE_BUTTON:

                    _btnLeft.gameObject.SetActive(false);
                    // The hidden left button's label is blanked as well.
                    _labelLeftButton.text = string.Empty;

                    _labelMemberNum.leftAnchor.target = _btnRight.transform;
                    _labelMemberNum.rightAnchor.target = _btnRight.transform;
                    // NGUI anchors take effect only after ResetAndUpdateAnchors recalculates them.
                    _labelMemberNum.ResetAndUpdateAnchors();

                    _labelJoinCondition.leftAnchor.target = _btnRight.transform;
                    _labelJoinCondition.rightAnchor.target = _btnRight.transform;
                    _labelJoinCondition.ResetAndUpdateAnchors();

                    break;

                case PlateLayout.TWO_BUTTON:

                    // The left button is shown, but its label is left as is until SetLeftButton
                    // sets it.
                    _btnLeft.gameObject.SetActive(true);

                    _labelMemberNum.leftAnchor.target = _btnLeft.transform;
                    _labelMemberNum.rightAnchor.target = _btnLeft.transform;
                    _labelMemberNum.ResetAndUpdateAnchors();

                    _labelJoinCondition.leftAnchor.target = _btnLeft.transform;
                    _labelJoinCondition.rightAnchor.target = _btnLeft.transform;
                    _labelJoinCondition.ResetAndUpdateAnchors();
                    break;
            }
        }

        public void SetRightButton(string labelText, Action onClick, bool isDisable = false)
        {
            // Clearing first keeps a rebound plate from stacking handlers.
            _btnRight.onClick.Clear();
            _labelRightButton.text = labelText;
            _btnRight.onClick.Add(new EventDelegate(() => { onClick.Call(); }));

            // Greying follows isDisable, while the click handler is attached either way.
            UIManager.SetObjectToGrey(_btnRight.gameObject, isDisable);
        }

        public void SetLeftButton(string labelText, Action onClick, bool isDisable = false)
        {
            _btnLeft.onClick.Clear();
            _labelLeftButton.text = labelText;
            _btnLeft.onClick.Add(new EventDelegate(() => { onClick.Call(); }));

            UIManager.SetObjectToGrey(_btnLeft.gameObject, isDisable);
        }

        public void SetGuildInfoText(GuildDetailInfo guildInfo, GuildInfo.GuildCommon guildCommon)
        {
            Cute.Toolbox.ResourcesManager.GetAssetTypePath(guildInfo.GuildEmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S, true);
            Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(_textureEmblem, guildInfo.GuildEmblemId, PlayerStaticData.EmblemTexSize.S);
            _labelGuildName.text = guildInfo.GuildName;
            // Guild_0005 takes the current and maximum member counts, for example 12 and 30.
            _labelMemberNum.text = Data.SystemText.Get("Guild_0005", guildInfo.MemberNum.ToString(), guildCommon.MaxMemberNum.ToString());
            _labelActivityType.text = guildInfo.GetActivityText();
            _labelJoinCondition.text = guildInfo.GetJoinConditionText();
        }
    }
}
