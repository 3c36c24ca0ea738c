/*
 * A base row component that fills emblem, degree, rank and country textures and the name label
 * from one UserInfoBase. Subclasses call InitializeBase, while other code can call
 * InitializeSimplePlate directly.
 */
using UnityEngine;
using Cute;
using Wizard;

namespace Wizard
{
    public class UserPlateBase : MonoBehaviour
    {
        [SerializeField]
        UITexture _textureEmblem;
        [SerializeField]
        UITexture _textureCountry;
        [SerializeField]
        UITexture _textureRank;
        [SerializeField]
        UILabel _labelMemberName;
        [SerializeField]
        UITexture _textureDegree;

        protected void InitializeBase(UserInfoBase userInfo)
        {
            InitializeSimplePlate(userInfo);
        }

        public void InitializeSimplePlate(UserInfoBase userInfo)
        {
            // Emblem and degree go through their managers at size S, while rank and country
            // textures are assigned directly from the user info.
            EmblemMgr.SetEmblemTextureOrMaterial(_textureEmblem, userInfo.EmblemId, PlayerStaticData.EmblemTexSize.S, null);
            _textureRank.mainTexture = userInfo.GetUserRankTexture();
            DegreeMgr.SetDegreeTextureOrMaterial(_textureDegree, userInfo.DegreeId, PlayerStaticData.DegreeTexSize.S, null);
            _textureCountry.mainTexture = userInfo.GetUserCountryTexture();
            _labelMemberName.text = userInfo.Name;
        }
    }
}
