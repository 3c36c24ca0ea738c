/*
 * Assigns an item's texture and greys the item out while its data is not selectable.
 */
using UnityEngine;

namespace Wizard
{
    public class FilteringNtBgSelectionItem : FilteringImageSelectionItem
    {
        public override void SetTexture(Texture texture)
        {
            if (_texture == null)
            {
                return;
            }

            // The widget is switched off and back on around the texture assignment.
            MonoUtils.SetActive(_texture, false);
            _texture.mainTexture = texture;
            MonoUtils.SetActive(_texture, true);

            if (!Data._isSelectable)
            {
                UIManager.SetObjectToGrey(gameObject, true);
            }
            else
            {
                UIManager.SetObjectToGrey(gameObject, false);
            }
        }
        
    }
}
