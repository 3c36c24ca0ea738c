/*
 * When the game manager exists, this object is activated and the effect manager sets up its UI
 * particle shaders. The asset names it returns are kept, and isFinished becomes true when its
 * callback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Cute;


public class EffectSetUp: MonoBehaviour
{
    List<string> _loadAssetList = new List<string>();

    public bool isBattle = false;
    public bool isField = false;
    public bool isFinished = false;

    void Start()
    {
        if (GameMgr.GetIns() != null)
        {
            this.gameObject.SetActive(true);
            _loadAssetList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(this.gameObject, () =>
            {
                isFinished = true;
            }, isBattle, isField));
        }
    }
    private void OnDestroy()
    {
        // Releases the asset group gathered in Start; the list is empty if no game manager existed
        // then.
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadAssetList);
    }
}
