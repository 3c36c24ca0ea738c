/*
 * Shows one chat log entry. Init gives the shared settings, connection and parts to every content
 * variant and hides them all. SetData then takes the first content whose type list holds the
 * message's type, activates only that one, toggles the unread and talker headers, and moves the
 * content to the own or other anchor. GetHeightSize adds up the same parts that SetData shows, so
 * the two must change together or the list's layout will not match what is drawn. The resource
 * check passed to Init decides whether the emblem and title textures are loaded now or left blank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Cute.Toolbox;

namespace Wizard
{
    /// <summary>
    /// チャットログの一件分の表示。メッセージ種別に合う表示物（ChatLogContentBase）を一つだけ出し、
    /// 発言者がいる時はその名前・時刻・エンブレム・称号を、未読の先頭なら未読の見出しを付ける。
    /// </summary>
    public class ChatLogPlate : MonoBehaviour
    {
        //..............................................................
        // 定数.

        /// <summary>発言者の名前などの行の高さ</summary>
        const int HEIGHT_TALKER_HEADER = 40;

        /// <summary>未読の見出しの高さ</summary>
        const int HEIGHT_UNREAD_HEADER = 50;

        //..............................................................
        // SerializeField.

        /// <summary>メッセージ種別ごとの表示物</summary>
        [SerializeField] ChatLogContentBase[] _contents = null;

        /// <summary>自分の発言の表示物を置く位置</summary>
        [SerializeField] Transform _ownContentAnchor = null;

        /// <summary>自分以外の発言、通知の表示物を置く位置</summary>
        [SerializeField] Transform _otherContentAnchor = null;

        /// <summary>発言者の名前などの行</summary>
        [SerializeField] GameObject _talkerHeader = null;

        /// <summary>
        /// The talker's name, taken from the message's user info.
        /// </summary>
        [SerializeField] UILabel _labelName = null;

        /// <summary>
        /// The message's time text; it is set even when the user info is missing.
        /// </summary>
        [SerializeField] UILabel _labelTime = null;

        /// <summary>
        /// The emblem image, loaded from the first of the user's resource paths.
        /// </summary>
        [SerializeField] UITexture _textureEmblem = null;

        /// <summary>
        /// The title image, loaded from the second of the user's resource paths.
        /// </summary>
        [SerializeField] UITexture _textureDegree = null;

        /// <summary>ここから未読の見出し</summary>
        [SerializeField] GameObject _unreadHeader = null;

        //..............................................................
        // 変数.

        Func<List<string>, bool> _isLoadedResources;

        //--------------------------------------------------------------
        // 外部からの呼び出し用メソッド.

        public void Init(
                        IChatSettings chatSettings,
                        ChatConnectController chatConnectCtr,
                        ChatLogUI.PartsForPlate partsForPlate,
                        Func<List<string>, bool> isLoadedResources)
        {
            _isLoadedResources = isLoadedResources;

            // Every content is set up here, whichever one is used later, so SetData can switch
            // between them per message without further setup.
            foreach (var content in _contents)
            {
                content.Init(chatSettings, chatConnectCtr, partsForPlate);
                content.gameObject.SetActive(false);
            }
        }

        /// <summary>メッセージを表示する</summary>
        public void SetData(ChatMessageInfo messageInfo, bool isUnread)
        {
            // When no content handles the type, target is null and the loop hides them all; only
            // the headers are then shown.
            var target = GetContent(messageInfo.MessageType);
            foreach (var content in _contents)
            {
                content.gameObject.SetActive(content == target);
            }

            if (_unreadHeader != null)
            {
                _unreadHeader.SetActive(isUnread);
            }

            var talkerType = messageInfo.TalkerType;
            // Only OWN and OTHER count as having a talker; any other talker type gets no name row.
            bool hasTalker = IsTalker(talkerType);
            if (_talkerHeader != null)
            {
                _talkerHeader.SetActive(hasTalker);
            }
            if (hasTalker)
            {
                SetTalker(messageInfo);
            }

            // With no matching content there is nothing to place or fill, but the headers above
            // have already been set.
            if (target == null)
            {
                return;
            }

            // OWN messages use _ownContentAnchor; every other talker type, including those with no
            // talker, uses _otherContentAnchor.
            var anchor = talkerType == ChatMessageInfo.eTalkerType.OWN ? _ownContentAnchor : _otherContentAnchor;
            if (anchor != null)
            {
                target.transform.localPosition = anchor.localPosition;
            }
            target.SetData(messageInfo);
        }

        /// <summary>表示した時の高さを求める</summary>
        public int GetHeightSize(ChatMessageInfo messageInfo, bool isUnread)
        {
            // This follows SetData: the content height rounded up, plus 40 for the talker row,
            // plus 50 for the unread header. Example: a content 85.2 high from an OTHER talker
            // that is unread gives 86 + 40 + 50 = 176.
            int height = 0;
            var content = GetContent(messageInfo.MessageType);
            if (content != null)
            {
                height += Mathf.CeilToInt(content.GetSize(messageInfo).y);
            }
            if (IsTalker(messageInfo.TalkerType))
            {
                height += HEIGHT_TALKER_HEADER;
            }
            if (isUnread)
            {
                height += HEIGHT_UNREAD_HEADER;
            }
            return height;
        }

        //--------------------------------------------------------------
        // メソッド.

        ChatLogContentBase GetContent(ChatMessageInfo.eMessageType messageType)
        {
            // The first match in array order wins, so if two contents list the same type, the
            // earlier one in _contents is used.
            foreach (var content in _contents)
            {
                if (content.ListMessagetType.Contains(messageType))
                {
                    return content;
                }
            }
            return null;
        }

        static bool IsTalker(ChatMessageInfo.eTalkerType talkerType)
        {
            return talkerType == ChatMessageInfo.eTalkerType.OWN || talkerType == ChatMessageInfo.eTalkerType.OTHER;
        }

        /// <summary>発言者の表示。エンブレムと称号は読み込み済みの時だけ出す</summary>
        void SetTalker(ChatMessageInfo messageInfo)
        {
            var user = messageInfo.UserInfo;
            if (_labelTime != null)
            {
                // The time is set before the user check, so an entry without user info still shows
                // its time.
                _labelTime.text = messageInfo.GetCreateTimeText();
            }
            if (user == null)
            {
                return;
            }
            if (_labelName != null)
            {
                _labelName.text = user.Name;
            }

            var paths = user.GetResourcePathList();
            // With no callback the resources count as loaded. If the check says they are not
            // loaded, both images are cleared instead of loaded.
            bool isLoaded = _isLoadedResources == null || _isLoadedResources(paths);
            // The path list is read as emblem first, title second.
            SetTexture(_textureEmblem, isLoaded ? paths[0] : null);
            SetTexture(_textureDegree, isLoaded ? paths[1] : null);
        }

        static void SetTexture(UITexture texture, string path)
        {
            if (texture == null)
            {
                return;
            }
            // The widget is disabled whenever nothing was loaded, so a missing image leaves
            // nothing drawn.
            texture.mainTexture = path != null ? ResourcesManager.LoadObject(path) as Texture : null;
            texture.enabled = texture.mainTexture != null;
        }
    }
}
