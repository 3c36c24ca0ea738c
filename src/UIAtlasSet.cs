/*
 * Opening this view runs the base open logic, then starts the assetSetting coroutine on this
 * component.
 */
using UnityEngine;

public partial class UIAtlasSet : UIBase {
    [SerializeField]
    private UIManager.ViewScene ViewScene;

    public override void onFirstStart() {
        base.onFirstStart();
    }

    protected override void onOpen() {
        base.onOpen();
        StartCoroutine(assetSetting());
    }
}
