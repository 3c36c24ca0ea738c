/*
 * Lays out a reusable table of user plates, each with a name and an emblem. ViewTable grows a pool
 * of plates and never shrinks it. The template plate itself serves as the first entry. Each call
 * hides every plate, fills and shows one per non-null user, then repositions the table.
 * GetViewHeight computes the pixel height needed for a given number of users.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;

namespace Wizard
{
    using static Cute.Toolbox;
    /// <summary>
    /// ユーザーの小テーブル
    /// </summary>
    public class ChatUserSimpleTable : MonoBehaviour
    {
        [SerializeField]
        private UITable         _tableUserTable;
        [SerializeField]
        private UserSimplePlate _userPlateOriginal;

        private List<UserSimplePlate> _listUserPlate;

        public void ViewTable(IReadOnlyList<ChatUserInfo> chatUserInfoList)
        {
            if (_listUserPlate == null)
            {
                // On the first call the pool starts with the template itself, so it shows the
                // first user.
                _listUserPlate = new List<UserSimplePlate>(chatUserInfoList.Count);
                _listUserPlate.Add(_userPlateOriginal);
            }
            
            // Every plate is hidden first, so plates left over from a longer earlier list stay
            // hidden.
            foreach (UserSimplePlate userPlate in _listUserPlate)
            {
                userPlate.gameObject.SetActive(false);
            }

            // The pool grows with clones of the template until it has one plate per user.
            for (int i = _listUserPlate.Count; i < chatUserInfoList.Count; i++)
            {
                UserSimplePlate userPlate = NGUITools.AddChild(_tableUserTable.gameObject, _userPlateOriginal.gameObject).GetComponent<UserSimplePlate>();
                _listUserPlate.Add(userPlate);
            }

            for (int cnt = 0; cnt < chatUserInfoList.Count; cnt++)
            {
                // A null entry leaves its plate hidden.
                if (chatUserInfoList[cnt] == null)
                {
                    continue;
                }
                UserSimplePlate userPlate = _listUserPlate[cnt];
                userPlate.gameObject.SetActive(true);

                ChatUserInfo userInfo = chatUserInfoList[cnt];
                Texture emblemTex = GetUserEmblemTexture(userInfo.EmblemId);

                userPlate.SetData(userInfo.Name, emblemTex);
            }
            // The table is repositioned after the visibility changes, so hidden plates take no
            // space.
            _tableUserTable.Reposition();
        }


        /// <summary>
        /// 表示に必要な高さを取得
        /// </summary>
        public int GetViewHeight(int userNum)
        {
            int columns = _tableUserTable.columns;

            // Zero columns returns 0, which avoids dividing by zero.
            if (columns == 0)
            {
                return 0;
            }

            // Rows are rounded up. For example, 7 users in 3 columns give 2 full rows plus 1, so 3
            // rows.
            int row = userNum / columns;

            if (userNum % columns != 0)
            {
                row++;
            }

            // Each row is the plate height plus the vertical padding on both sides. For example,
            // height 80 and padding 5 over 3 rows give 270.
            return (_userPlateOriginal.Height + (int)_tableUserTable.padding.y * 2) * row;
        }

        private Texture GetUserEmblemTexture(long emblemId)
        {
            string path = ResourcesManager.GetAssetTypePath(emblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S, true);
            return ResourcesManager.LoadObject<Texture>(path);
        }
    }
}
