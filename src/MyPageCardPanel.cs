/*
 * One panel in the home card menu. It loads its texture from a card-menu asset path, and greys
 * itself out under a maintenance plate while the maintenance codes it watches are active.
 * CheckMaintenanceType does nothing unless the check is enabled, either in the inspector or by
 * assigning MaintenanceType. The panel counts as under maintenance when its single type is active,
 * or when every type in _maintenanceTypeList is active. Its local position can be saved and later
 * restored, and SavePosition must come first.
 */
using System;
using Cute;
using UnityEngine;


/// <summary>
/// マイページのカードパネル
/// </summary>
public class MyPageCardPanel : MonoBehaviour
{
    [SerializeField]
    private UITexture _texture;
    [SerializeField]
    private string _filePath;
    [SerializeField]
    private UILabel _titleLabel;   // タイトル
    [SerializeField]
    private GameObject _effect;    // エフェクト

    [SerializeField]
    private bool enableMaintenanceCheck;
    [SerializeField]
    protected Wizard.NetworkDefine.MAINTENANCE_TYPE maintenanceType;

    // 下記の全てのメンテナンスタイプが該当する場合のみメンテナンス状態となる：他のメンテナンスと関わりがないパネルに使用
    [SerializeField]
    private Wizard.NetworkDefine.MAINTENANCE_TYPE[] _maintenanceTypeList;

    /// <summary>
    /// Created on first need and reused afterwards; it is hidden, not destroyed, when maintenance
    /// ends.
    /// </summary>
    private CardPanelMaintenancePlate _maintenancePlate;                        // メンテナンス板

    /// <summary>
    /// Stays null until SavePosition runs.
    /// </summary>
    private Vector3? _savedPosition = null;

    public UITexture Texture { get { return _texture; } }
    public string FilePath { get { return _filePath; } }

    protected UILabel TitleLabel { get { return _titleLabel; } }

    /// <summary>
    /// Assigned by MyPageCardPanelAnimation from the panel's slot in its list.
    /// </summary>
    public int Index { get; set; }

    public bool EffectActive
    {
        set
        {
            if (_effect != null)
            {
                _effect.SetActive(value);
            }
        }
    }
    public Wizard.NetworkDefine.MAINTENANCE_TYPE MaintenanceType
    {
        get
        {
            return maintenanceType;
        }
        set
        {
            // Assigning a type also turns on the maintenance check, so code-created panels need no
            // inspector flag.
            this.enableMaintenanceCheck = true;
            this.maintenanceType = value;
        }
    }
    

    /// <summary>
    /// パネルのリソースパスを取得する
    /// </summary>
    /// <param name="isfetch">OpenFetáchならtrue</param>
    /// <returns>パネルのリソースパス</returns>
    public virtual string GetResourcePath(bool isfetch = false)
    {
        // Virtual so that subclasses can resolve a different asset path from the same file path.
        return Toolbox.ResourcesManager.GetAssetTypePath(FilePath, ResourcesManager.AssetLoadPathType.CardMenu, isfetch);
    }

    public void AttachCardPanelTexture()
    {
        // Uses the fetch variant of the path; an asset that is not a Texture leaves mainTexture
        // null because of the as cast.
        Texture.mainTexture = Toolbox.ResourcesManager.LoadObject(GetResourcePath(true)) as Texture;
    }

    public virtual void CheckMaintenanceType()
    {
        if(!this.enableMaintenanceCheck){
            return;
        }
        bool isMaintenance = false;

        // The single type is checked first; a match here already decides maintenance.
        if (Wizard.Data.MaintenanceCodeList.Contains(maintenanceType))
        {
            isMaintenance = true;
        }

        // もし_maintenanceTypeList内のメンテナンスが全てに該当する場合はメンテナンス状態とする
        if (_maintenanceTypeList != null && _maintenanceTypeList.Length > 0)
        {
            // A null or empty list adds nothing. With {A, B} and only A active, the list check
            // fails, so only the single type can turn maintenance on.
            bool isAllMaintenance = true;
            foreach (var maintenaceType in _maintenanceTypeList)
            {
                if (!Wizard.Data.MaintenanceCodeList.Contains(maintenaceType))
                {
                    isAllMaintenance = false;
                    break;
                }
            }
            if (isAllMaintenance)
            {
                isMaintenance = true;
            }

        }

        if (isMaintenance)
        {
            ShowMaintenance();
            return;
        }

        HideMaintenance();
    }

    /// <summary>
    /// メンテナンス状態を表示
    /// </summary>
    void ShowMaintenance()
    {
        if (this._maintenancePlate == null)
        {
            GameObject obj = GameMgr.GetIns().GetPrefabMgr().Get("Prefab/UI/Menu/CardPanelMaintenancePlate");
            this._maintenancePlate = NGUITools.AddChild(this.gameObject, obj).GetComponent<CardPanelMaintenancePlate>();
        }

        // ネット共闘がメンテならサイズ変更
        if (this.MaintenanceType == Wizard.NetworkDefine.MAINTENANCE_TYPE.GATHERING_ALL)
        {
            // The plate is resized only for the GATHERING_ALL type; other types keep its default
            // size.
            this._maintenancePlate.NtSetMaintenanceSize(350, 100, 32);
        }

        _maintenancePlate.gameObject.SetActive(true);
        // Order matters: the whole panel is greyed first, then the plate (a child) is un-greyed so
        // that it stays readable.
        UIManager.SetObjectToGrey(this.gameObject, true);
        UIManager.SetObjectToGrey(_maintenancePlate.gameObject, false);
    }

    /// <summary>
    /// メンテナンス状態を非表示
    /// </summary>
    void HideMaintenance()
    {
        if (this._maintenancePlate != null)
        {
            _maintenancePlate.gameObject.SetActive(false);
        }

        // Un-greying runs even when no plate was ever created.
        UIManager.SetObjectToGrey(this.gameObject, false);
    }


    /// <summary>
    /// チュートリアル中のグレー表示
    /// </summary>
    /// <param name="isGrey">trueならグレー表示</param>
    public void SetDisableForTutorial(bool isGrey)
    {
        UIManager.SetObjectToGrey(gameObject, isGrey);
    }

    /// <summary>
    /// 位置保存
    /// </summary>
    /// <returns></returns>
    public Vector3 SavePosition()
    {
        _savedPosition = transform.localPosition;
        return _savedPosition.Value;
    }

    /// <summary>
    /// 位置を保存位置に戻す
    /// </summary>
    public void RestoreSavedPosition()
    {
        // SavePosition must have run first; otherwise the cast of the empty nullable throws
        // InvalidOperationException.
        transform.localPosition = (Vector3)_savedPosition;
    }
}
