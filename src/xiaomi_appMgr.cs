/*
 * Holds a channel hook that BeforeCheckOrderEx reaches by reflection when App_channel plus "Mgr"
 * equals this class name. It copies balance, VIP, level, party, role name and server name from the
 * global UnisdkMgr into the SDK's user info and then uploads them.
 */
using BrivoRix.Unity3d;

public class xiaomi_appMgr//创建的实体类，供后续的UnisdkExtension方法中调用，的填充具体的调用过程
{

    /**
     * 扩展方法
     * 
     * 进入游戏之前上传用户信息
     * 
     * 在进入游戏之前调用，当用户游戏账号角色关联成功后，需将用户信息同步一次日服客户端
     * 
     */
    public void BeforeCheckOrder()
    {
        UnisdkMgr uni = UnisdkMgr.GetInstance();//获取全局的UnisdkMgr引用

        SdkU3d.setUserInfo("USERINFO_BALANCE", uni.Balance);
        SdkU3d.setUserInfo("USERINFO_VIP", uni.Vip);
        SdkU3d.setUserInfo("USERINFO_GRADE", uni.RoleLevel);
        SdkU3d.setUserInfo("USERINFO_ORG", uni.PartyName);
        SdkU3d.setUserInfo("USERINFO_NAME", uni.RoleName);
        SdkU3d.setUserInfo("USERINFO_HOSTNAME", uni.ServerName);
        // The upload runs last, after all six fields have been set.
        SdkU3d.ntUpLoadUserInfo();
    }
}
