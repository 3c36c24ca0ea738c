/*
 * Holds one chat participant parsed from JSON: viewer id, name, emblem id and degree id. Chat
 * messages find their speaker among these by viewer id, and ask it for emblem and degree asset
 * paths.
 */
using Cute;
using LitJson;
using static Cute.Toolbox;
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// チャットのユーザー情報
    /// </summary>
    public class ChatUserInfo
    {
        #region public プロパティ

        /// <summary> ビューワーID </summary>
        public int ViewerId { get; private set; }
        /// <summary> ユーザー名 </summary>
        public string Name { get; private set; }
        /// <summary> エンブレムID </summary>
        public long EmblemId { get; private set; }
        /// <summary> 称号ID </summary>
        public long DegreeId { get; private set; }

        #endregion

        /// <summary>
        /// Jsonから作成
        /// </summary>
        public ChatUserInfo(JsonData json)
        {
            this.initialize();

            this.ParseJsonData(json);
        }

        public bool IsMyself()
        {
            // Compared against the local player id at call time.
            return ViewerId == PlayerStaticData.UserViewerID;
        }

        /// <summary>
        /// ユーザー情報が保持しているリソースを配列で返します
        /// </summary>
        public List<string> GetResourcePathList()
        {
            // Always returns exactly two paths, a medium emblem and a small degree. Ids of 0 still
            // produce paths.
            var path = new List<string>();
            path.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M));
            path.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S));

            return path;
        }

        #region private 関数

        /// <summary>
        /// 初期化
        /// </summary>
        private void initialize()
        {
            this.ViewerId = 0;
            this.Name = null;
            this.EmblemId = 0;
            this.DegreeId = 0;
        }

        /// <summary>
        /// Jsonデータからパースして
        /// </summary>
        /// <param name="json"><see cref="ChatUserInfo"/>を作成するjsonデータ</param>
        private void ParseJsonData(JsonData json)
        {
            // All four keys are read unconditionally and overwrite the defaults set by initialize.
            this.ViewerId = json["viewer_id"].ToInt();
            this.Name = json["name"].ToString();
            this.EmblemId = json["emblem_id"].ToLong();
            this.DegreeId = json["degree_id"].ToLong();
        }
        #endregion
    }
}
