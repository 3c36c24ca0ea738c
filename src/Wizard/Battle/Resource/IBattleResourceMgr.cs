using UnityEngine;
using Wizard.Battle.View.Vfx;
using static Cute.ResourcesManager;

namespace Wizard.Battle.Resource
{
    /// <summary>
    /// Loads and keeps what a battle draws with: card materials, battle effects and shared objects.
    /// Every load returns an effect that ends when the resource is ready.
    /// </summary>
    public interface IBattleResourceMgr
    {
        VfxBase LoadAsset(string path, AssetLoadPathType pathType, System.Action action);
        VfxBase LoadAsset(string fullPath, System.Action action = null);

        VfxBase LoadCardImageMaterial(int cardId, bool isFull, bool isEvolved);
        Material GetCardImageMaterial(int cardId, bool isFull, bool isEvolved);
        VfxBase UnloadCardImageMaterial(int cardId, bool isEvolved, bool isUnit);

        VfxBase LoadRerityMaterial(bool isFull, bool isUnit, int rarity);
        Material GetRerityMaterial(bool isFull, bool isUnit, int rarity);

        VfxBase LoadEffectBattle(string objectFullPath, string objectPath, string sePath);
        VfxBase DecrementEffectBattleRefCount(string objectPath);
        VfxBase LoadAndCreateEffectBattleInstance(string objectPath, EffectMgr.EngineType engineType, string sePath, System.Action<EffectBattle> loadEndCallback);
        void DestroyEffectBattleInstance(EffectBattle effect);

        VfxBase LoadShardObject(string path, bool isActive);
        GameObject GetSharedObject(string path);
        GameObject InstantiateSharedObject(string path);
    }
}
