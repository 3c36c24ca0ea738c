/*
 * Shows a stamp image at a fixed 150x120. The stamp ID is turned into an asset path with the Stamp
 * path type, loaded, and set as the texture of one UITexture.
 */
using UnityEngine;
using System.Collections.Generic;
using static Cute.Toolbox;

namespace Wizard
{
    /// <summary>スタンプ情報</summary>
    public class ChatLogContentStamp : ChatLogContentBase
    {
        //..............................................................
        // 定数.

        /// <summary>スタンプ部分のサイズ</summary>
        static readonly Vector2 SIZE_CONTENT = new Vector2(150, 120);

        //..............................................................
        // SerializeField.

        /// <summary>スタンプ</summary>
        [SerializeField] UITexture _textureStamp = null;

        //..............................................................
        // プロパティ.

        /// <inheritdoc />
        public override List<ChatMessageInfo.eMessageType> ListMessagetType { get; } =
            new List<ChatMessageInfo.eMessageType>() { ChatMessageInfo.eMessageType.STAMP };

        //--------------------------------------------------------------
        // 外部からの呼び出し用メソッド.

        /// <inheritdoc />
        public override void SetData(ChatMessageInfo messageInfo)
        {
            // Only the stamp ID is read from the message.
            SetStampDisplay(messageInfo.StampId);
        }

        /// <inheritdoc />
        public override Vector2 GetSize(ChatMessageInfo messageInfo)
        {
            return SIZE_CONTENT;
        }

        //--------------------------------------------------------------
        // メソッド.

        /// <summary>スタンプの表示</summary>
        void SetStampDisplay(int stampId)
        {
            // The asset key is the ID's decimal text, e.g. stamp 25 gives "25", resolved with the
            // Stamp path type.
            string path = ResourcesManager.GetAssetTypePath(
                stampId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Stamp);
            _textureStamp.gameObject.SetActive(true);
            // The loaded object is cast with as, so an asset that is not a Texture gives a null
            // texture instead of an exception.
            _textureStamp.mainTexture = ResourcesManager.LoadObject(path) as Texture;
        }
    }
}
