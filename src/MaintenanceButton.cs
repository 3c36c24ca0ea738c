/*
 * Greys out this object when its serialized maintenance type is in the shared maintenance code
 * list, checking again on start and on every enable.
 */
using UnityEngine;

public class MaintenanceButton : MonoBehaviour
{
    [SerializeField]
    private Wizard.NetworkDefine.MAINTENANCE_TYPE _type;

    void Start()
    {
        UpdateDisplay();
    }

    void OnEnable()
    {
        UpdateDisplay();
    }

    /// <summary>
    /// 更新维护阻挡信息
    /// </summary>
    public void UpdateDisplay()
    {
        if (Wizard.Data.MaintenanceCodeList.Contains(_type))
        {
            UIManager.SetObjectToGrey(gameObject, true, true);
        }
    }
}
