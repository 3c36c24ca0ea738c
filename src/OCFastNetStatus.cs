/*
 * Shows a signal-strength sprite that follows the competition manager's network status, polled
 * every half second.
 */
using UnityEngine;

public class OCFastNetStatus : MonoBehaviour
{
    [SerializeField] UISprite NetStatusSprite;

    private float timePast = 0.0f;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        NetStatusSprite.spriteName = getSpNameByNetStatus();
    }

    // Update is called once per frame
    public void Update()
    {
        timePast += Time.deltaTime;
        // The timer is reset to zero rather than reduced by 0.5, so any time past the half second
        // is dropped.
        if (timePast >= 0.5f)
        {
            timePast = 0.0f;
            NetStatusSprite.spriteName = getSpNameByNetStatus();
        }
    }

    private string getSpNameByNetStatus()
    {
        string spName = "";
        OCFastCompetitionManager.OCFAST_NET_STATUS status = OCFastCompetitionManager.GetInstance().getOCFastNetworkStatus();
        // OFFLINE and WORSE share the low icon and MEDIUM gets the middle one. Any other status
        // falls through to the normal icon.
        if (OCFastCompetitionManager.OCFAST_NET_STATUS.OFFLINE == status)
        {
            spName = "nt_offline_race_icon_pin_low";
        }
        else if (OCFastCompetitionManager.OCFAST_NET_STATUS.WORSE == status)
        {
            spName = "nt_offline_race_icon_pin_low";
        }
        else if (OCFastCompetitionManager.OCFAST_NET_STATUS.MEDIUM == status)
        {
            spName = "nt_offline_race_icon_pin_middle";
        }
        else
        {
            spName = "nt_offline_race_icon_pin_normal";
        }

        return spName;
    }
}
