/*
 * Shows the battery state reported by WizardNative as a charging indicator, a level sprite picked
 * by threshold and a numeric label. The object registers itself with WizardNative in Awake, starts
 * inactive and unregisters when destroyed. UpdateIcon runs on Start and on every enable. In the
 * battle scene during the fast competition mode, Start also adds a network status display, and on
 * iPhone X it moves the control horizontally.
 */
using UnityEngine;

/// <summary>
/// UI电池控件
/// </summary>
public class UIBattery : MonoBehaviour {

    [SerializeField]
    private UISprite BatterySprite;

    [SerializeField]
    private UISprite ChargingSprite;

    [SerializeField]
    private UILabel BatteryLevelLabel;

    void Awake()
    {   
        WizardNative.Instance.AddList(gameObject);
        gameObject.SetActive(false);
    }


    void Start()
    {
        // Overwrites the serialized BatterySprite reference with this object's own UISprite, so
        // the level sprite set in UpdateIcon is the one on this object.
        BatterySprite = GetComponent<UISprite>();
        UpdateIcon();
        if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle)
        {
            if(OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
            {
                OCFastCompetitionManager.GetInstance().addOCFastNetStatus(transform, new Vector3(-174,-10,0), true);
            }
        }
        // X安全区，横屏模式 左右两边一样大，所以放在左边 -100 = 52 + 44 + 4
        if (UIManager.IsIphoneX)
        {
            transform.localPosition = new Vector3(-100, transform.localPosition.y, transform.localPosition.z);
        }
    }
    public void UpdateIcon()
    {
        if (WizardNative.Instance.m_IsCharging)
        {
            ChargingSprite.gameObject.SetActive(true);
        }
        else
        {
            ChargingSprite.gameObject.SetActive(false);
        }


        // Multiplying by 1.0f makes this a float division, so it gives a fraction. For example, a
        // level of 45 on a scale of 100 gives 0.45, which falls in the 0.3 band and picks
        // icon_battery_04.
        float value = WizardNative.Instance.m_BatteryLevel * 1.0f / WizardNative.Instance.m_BatteryScale;

        string batterySpriteName = null;

        if (value >= 0.8f)
        {
            batterySpriteName = "icon_battery_06";

        }else if (value >= 0.5f)
        {
            batterySpriteName = "icon_battery_05";
        }
        else if (value >= 0.3f)
        {
            batterySpriteName = "icon_battery_04";
        }
        else if (value >= 0.2f)
        {
            batterySpriteName = "icon_battery_03";
        }
        else if (value >= 0.1f)
        {
            batterySpriteName = "icon_battery_02";
        }
        else
        {
            batterySpriteName = "icon_battery_01";
        }

        BatteryLevelLabel.text = (value  * 100) + "";//显示数值


        BatterySprite.spriteName = batterySpriteName;
    }

    void OnEnable()
    {
        UpdateIcon();
    }

    void OnDestroy()
    {
        WizardNative.Instance.RemoveList(gameObject);
    }
}
