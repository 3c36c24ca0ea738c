/*
 * A lightweight user row filled from a name and textures passed in, with an optional degree, that
 * reports its size from its background sprite.
 */
using UnityEngine;

namespace Wizard
{
    //ユーザーをリスト表示する際の要素
    public class UserSimplePlate : MonoBehaviour
    {
        [SerializeField]
        UITexture _textureDegree;
        [SerializeField]
        UITexture _textureEmblem;
        [SerializeField]
        UILabel _labelMemberName;
        [SerializeField]
        UISprite _bgSprite;
        public int Width
        {
            get
            {
                // Width and Height return 0 when no background sprite is assigned.
                return _bgSprite == null ? 0 : _bgSprite.width;
            }
        }

        public int Height
        {
            get
            {
                return _bgSprite == null ? 0 : _bgSprite.height;
            }
        }

        //textureを指定してセット
        public void SetData(string userName, Texture emblemTexture, Texture degreeTexture = null)
        {
            _labelMemberName.text = userName;
            _textureEmblem.mainTexture = emblemTexture;
            // With no degree slot or no texture passed, the degree texture is left as it was, so
            // an earlier one stays visible.
            if (_textureDegree != null && degreeTexture != null)
            {
                _textureDegree.mainTexture = degreeTexture;
            }
            
        }
    }
}
