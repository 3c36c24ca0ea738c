using System.Collections.Generic;
using UnityEngine;

namespace Wizard.Battle.Load
{
    /// <summary>
    /// The frame materials of cards on the field, one for each rarity, loaded once and shared by
    /// every card.
    /// </summary>
    public class CardFrameMaterialHolder
    {
        /// <summary>Where the frame of an evolved follower of a rarity is, by the rarity's number.</summary>
        public const string IN_PLAY_EVOLVE_UNIT_FRAME_PATH = "Material/Card/InPlayEvolveUnitFrame_{0}";

        private static readonly Dictionary<string, Material> _materials = new Dictionary<string, Material>();

        /// <summary>The frame of an evolved follower of the rarity.</summary>
        public static Material GetInPlayEvolveUnitFrame(int rarity)
        {
            return Get(string.Format(IN_PLAY_EVOLVE_UNIT_FRAME_PATH, rarity));
        }

        private static Material Get(string path)
        {
            Material material;
            if (!_materials.TryGetValue(path, out material) || material == null)
            {
                material = Cute.Toolbox.ResourcesManager.LoadObject<Material>(path);
                _materials[path] = material;
            }
            return material;
        }

        /// <summary>Forgets the loaded frames, as the battle's assets are unloaded.</summary>
        public static void Clear()
        {
            _materials.Clear();
        }
    }
}
