/*
 * Keeps one persistent scene object that stores a success callback and a failure callback for an
 * alert-window permission request. OnPermit or NotPermit fires the matching callback and then
 * clears both, so each stored pair is used at most once.
 */
using UnityEngine;
using Cute;

public class NtAndroidPermission : MonoBehaviour 
{  
    //SDK调用Android的Class名称
    public const string SDK_INIT_CLASS = "com.zenvalor.brivorix.unisdk4UnityPlugin.AndroidPlugin";
    
    /// <summary>
    /// These are static, so a new request replaces any pending pair of callbacks.
    /// </summary>
    private static System.Action permitCallBack;
    private static System.Action notPermitCallBack;
    
    private static NtAndroidPermission instance;
    //Unity中调用
    public static NtAndroidPermission GetInstance()
	{
		// The object is found or created only once; either way it is renamed and kept across scene
		// loads.
		if (instance == null)
		{
			instance = FindObjectOfType(typeof(NtAndroidPermission)) as NtAndroidPermission;
			if (instance == null)
			{
				GameObject obj = new GameObject();
				instance = obj.AddComponent<NtAndroidPermission>();
				obj.name = "NtAndroidPermission";
				setCallbackModule(obj.name);
				DontDestroyOnLoad(obj);
			}
			else
			{
				GameObject obj = instance.gameObject;
				obj.name = "NtAndroidPermission";
				setCallbackModule(obj.name);
				DontDestroyOnLoad(obj);
			}
		}
		return instance;
	}
    //设置接收Android的回调函数的gameObject名称
    public static void setCallbackModule(string module)
    {
	    
    }

    void OnPermit()
    {
	    EventExtension.Call(permitCallBack);
	    // Both callbacks are cleared after either outcome, so the unused one of the pair is
	    // discarded too.
	    ResetCallBacks();
    }

    void NotPermit()
    {
	    EventExtension.Call(notPermitCallBack);
	    ResetCallBacks();
    }

    private void ResetCallBacks()
    {
	    notPermitCallBack = null;
	    permitCallBack = null;
    }

    /// <summary>
    /// Only stores the callbacks, overwriting any earlier pair; nothing is sent from here.
    /// </summary>
    public void GetAlertWindowsPermission(System.Action successCallback = null, System.Action failCallback = null)
    {
	    permitCallBack = successCallback;
	    notPermitCallBack = failCallback;
    }
} 
