using UnityEngine;

namespace Cute
{
    public partial class ResourcesManager
    {
        /// <summary>Suffix of the evolved side of a unit card's assets.</summary>
        public const string EVOLVE_SUFFIX = "_1";

        /// <summary>
        /// The material of a card from its loaded group: the evolved side when isEvolve, the
        /// mutation card's own model for mutation cards. Field and chant field spells use the
        /// spell material like other spells.
        /// </summary>
        public Material FindCardMaterial(long resourceCardId, AssetLoadPathType type, bool isEvolve, bool isMutation, CardBasePrm.CharaType charaType)
        {
            string name = resourceCardId.ToString();
            if (isEvolve && charaType != CardBasePrm.CharaType.SPELL && charaType != CardBasePrm.CharaType.FIELD && charaType != CardBasePrm.CharaType.CHANT_FIELD)
            {
                name += EVOLVE_SUFFIX;
            }
            if (isMutation)
            {
                GameObject model = LoadObject<GameObject>(GetAssetTypePath(name, AssetLoadPathType.MutationCardModelPrefab, true));
                Renderer renderer = model != null ? model.GetComponentInChildren<Renderer>() : null;
                if (renderer != null)
                {
                    return renderer.sharedMaterial;
                }
            }
            return LoadObject<Material>(GetAssetTypePath(name, type, true));
        }
    }
}
