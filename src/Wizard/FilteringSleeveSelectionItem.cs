/*
 * Shows a card sleeve on the item: the key is parsed as a sleeve id, passed through
 * GetExistingSleeveId, and handed to the card manager to apply.
 */
using static Cute.Toolbox;
using System;
using UnityEngine;

namespace Wizard
{
    public class FilteringSleeveSelectionItem : FilteringImageSelectionItem
    {
        public override void SetTexture(Texture texture)
        {
            if (_texture == null)
            {
                return;
            }

            long keyId;
            // A non-numeric key leaves the texture untouched.
            if (!Int64.TryParse(Data._key, out keyId))
            {
                return;
            }

            keyId = ResourcesManager.GetExistingSleeveId(keyId);

            UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(_texture, keyId);
        }
    }
}
