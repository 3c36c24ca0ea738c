/*
 * Loads and holds battle assets through the shared asset manager. Each load returns an effect that
 * finishes when the asset group arrives, and a callback stores the result first, so the Get
 * methods return null until loading has finished. Card and rarity materials are cached by resolved
 * path. Battle effects only count requests per path, so a path is loaded once until its count
 * falls back to zero. Shared objects are instantiated once, then toggled or cloned.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;
using static Cute.ResourcesManager;

namespace Wizard.Battle.Resource
{
    /// <summary>
    /// Battle resources loaded through the asset manager. Effects are counted by path, so an effect
    /// used by several cards is released only when the last one lets it go.
    /// </summary>
    public class BattleResourceMgr : IBattleResourceMgr
    {
        /// <summary>
        /// Request counts per effect path, shared instances per path, and loaded materials per
        /// resolved path.
        /// </summary>
        private readonly Dictionary<string, int> _effectRefCounts = new Dictionary<string, int>();
        private readonly Dictionary<string, GameObject> _sharedObjects = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, Material> _materials = new Dictionary<string, Material>();

        private static Cute.ResourcesManager Resources { get { return Cute.Toolbox.ResourcesManager; } }

        public virtual VfxBase LoadAsset(string path, AssetLoadPathType pathType, System.Action action)
        {
            return LoadAsset(Resources.GetAssetTypePath(path, pathType), action);
        }

        public virtual VfxBase LoadAsset(string fullPath, System.Action action)
        {
            // The returned effect completes only when the loader calls back. The caller's action
            // runs first, so whatever it stores is in place before anyone waiting resumes.
            var wait = new WaitCallbackVfx();
            Resources.StartCoroutine_LoadAssetGroupAsync(fullPath, () =>
            {
                action?.Invoke();
                wait.Callback();
            });
            return wait;
        }

        private static string CardImagePath(int cardId, bool isFull, bool isEvolved)
        {
            // Card 100 gives "100" when full and not evolved, "100_evo" when full and evolved, and
            // "100_evo_hand" when a hand image is evolved; the result is then resolved as a card
            // material path.
            string name = cardId + (isEvolved ? "_evo" : string.Empty) + (isFull ? string.Empty : "_hand");
            return Resources.GetAssetTypePath(name, AssetLoadPathType.UnitCardMaterial);
        }

        public VfxBase LoadCardImageMaterial(int cardId, bool isFull, bool isEvolved)
        {
            string path = CardImagePath(cardId, isFull, isEvolved);
            // Stored under the resolved path, the same key GetCardImageMaterial builds.
            return LoadAsset(path, () => _materials[path] = Resources.LoadObject<Material>(path));
        }

        public Material GetCardImageMaterial(int cardId, bool isFull, bool isEvolved)
        {
            Material material;
            // TryGetValue leaves the result null when the material was never loaded or has been
            // removed.
            _materials.TryGetValue(CardImagePath(cardId, isFull, isEvolved), out material);
            return material;
        }

        public VfxBase UnloadCardImageMaterial(int cardId, bool isEvolved, bool isUnit)
        {
            // Drops the full and hand forms of the base image, and the evolved forms only for a
            // unit that is evolved; otherwise the second Remove repeats the base path and does
            // nothing. This only clears the cache entries, and it completes at once.
            foreach (bool isFull in new[] { true, false })
            {
                _materials.Remove(CardImagePath(cardId, isFull, false));
                _materials.Remove(CardImagePath(cardId, isFull, isUnit && isEvolved));
            }
            return NullVfx.GetInstance();
        }

        private static string RarityPath(bool isFull, bool isUnit, int rarity)
        {
            // Full, unit, rarity 2 gives "Material/Card/Rarity_full_unit_2". Unlike card images,
            // this path is used without GetAssetTypePath.
            return string.Format("Material/Card/Rarity_{0}_{1}_{2}", isFull ? "full" : "hand", isUnit ? "unit" : "other", rarity);
        }

        public VfxBase LoadRerityMaterial(bool isFull, bool isUnit, int rarity)
        {
            string path = RarityPath(isFull, isUnit, rarity);
            return LoadAsset(path, () => _materials[path] = Resources.LoadObject<Material>(path));
        }

        public Material GetRerityMaterial(bool isFull, bool isUnit, int rarity)
        {
            Material material;
            _materials.TryGetValue(RarityPath(isFull, isUnit, rarity), out material);
            return material;
        }

        public virtual VfxBase LoadEffectBattle(string objectFullPath, string objectPath, string sePath)
        {
            int count;
            // A path not yet seen counts as 0. Only the first request loads, and later ones just
            // add to the count: three requests give counts 1, 2 and 3 and one load.
            _effectRefCounts.TryGetValue(objectPath, out count);
            _effectRefCounts[objectPath] = count + 1;
            // The count is keyed by objectPath while the load uses objectFullPath, so callers must
            // pass the same pair each time.
            if (count > 0)
            {
                return NullVfx.GetInstance();
            }
            return LoadAsset(objectFullPath, null);
        }

        public VfxBase DecrementEffectBattleRefCount(string objectPath)
        {
            int count;
            if (objectPath != null && _effectRefCounts.TryGetValue(objectPath, out count))
            {
                // At a count of one or below the entry is removed, so the next LoadEffectBattle
                // loads again. A null or unknown path is ignored. Only the counter changes here.
                if (count <= 1)
                {
                    _effectRefCounts.Remove(objectPath);
                }
                else
                {
                    _effectRefCounts[objectPath] = count - 1;
                }
            }
            return NullVfx.GetInstance();
        }

        public virtual VfxBase LoadAndCreateEffectBattleInstance(string objectPath, EffectMgr.EngineType engineType, string sePath, System.Action<EffectBattle> loadEndCallback)
        {
            return LoadAsset(objectPath, () =>
            {
                var prefab = Resources.LoadObject<GameObject>(objectPath);
                // When no prefab is found, an empty object named after the path stands in, and an
                // EffectBattle is added if missing, so the callback always receives a component.
                var instance = prefab != null ? Object.Instantiate(prefab) : new GameObject(objectPath);
                var effect = instance.GetComponent<EffectBattle>() ?? instance.AddComponent<EffectBattle>();
                loadEndCallback?.Invoke(effect);
            });
        }

        public void DestroyEffectBattleInstance(EffectBattle effect)
        {
            if (effect != null)
            {
                Object.Destroy(effect.gameObject);
            }
        }

        public VfxBase LoadShardObject(string path, bool isActive)
        {
            // Already loaded: only the active state changes, and nothing is loaded again.
            if (_sharedObjects.ContainsKey(path))
            {
                _sharedObjects[path].SetActive(isActive);
                return NullVfx.GetInstance();
            }
            return LoadAsset(path, () =>
            {
                var prefab = Resources.LoadObject<GameObject>(path);
                var shared = prefab != null ? Object.Instantiate(prefab) : new GameObject(path);
                // The active state is set before the object is stored, so GetSharedObject never
                // returns it in its starting state.
                shared.SetActive(isActive);
                _sharedObjects[path] = shared;
            });
        }

        public GameObject GetSharedObject(string path)
        {
            GameObject shared;
            _sharedObjects.TryGetValue(path, out shared);
            return shared;
        }

        public GameObject InstantiateSharedObject(string path)
        {
            var shared = GetSharedObject(path);
            // Returns a fresh clone of the shared object, or null when that path has not finished
            // loading.
            return shared != null ? Object.Instantiate(shared) : null;
        }
    }
}
