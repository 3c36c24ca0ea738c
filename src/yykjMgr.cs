/*
 * Channel hooks reached by reflection from the UnisdkExtension dispatchers. GetExtensionParam
 * returns the SDK's channel and user ID for relogin. BeforeCheckOrder pushes role and server
 * details to the SDK and then uploads them.
 */
using System;
using System.Collections.Generic;
using BrivoRix.Unity3d;

public class yykjMgr
{

    #region 扩展登录的渠道参数
    /**
     * 可选接口
     * 
     * 断线重连时，允许登录的参数
     * 返回值类型 为List类型
     * 此时需要构建一个内容为渠道参数；渠道参数的值的的List
     * 
     */
    public List<string> GetExtensionParam()
    {
        // Items are positional: index 0 holds the channel and index 1 the user ID, each read with
        // an empty-string fallback argument.
        List<string> ret = new List<string>();


        String channel = SdkU3d.getPropStr("N_SDK_CHANNEL", "");
        UnisdkMgr.GetInstance().Log("yh_sdk_channel: " + channel);
        ret.Add(channel);

        String openId = SdkU3d.getPropStr("N_SDK_UID", "");
        UnisdkMgr.GetInstance().Log("yh_sdk_uid: " + openId);
        ret.Add(openId);
        return ret;
    }
    #endregion

    /**
                  * 扩展方法
                  * 
                  * 进入游戏之前上传用户信息
                  * 
                  * 在进入游戏之前调用，当用户游戏账号角色关联成功后，需将用户信息同步一次客户端
                  * 
                  */
    public void BeforeCheckOrder()
    {
        UnisdkMgr uni = UnisdkMgr.GetInstance();//获取全局的UnisdkMgr引用
        SdkU3d.setUserInfo("USERINFO_HOSTNAME", uni.ServerName);
        // Unlike the other fields, the role ID is written with setPropStr rather than setUserInfo.
        SdkU3d.setPropStr("USERINFO_UID", uni.RoleId);

        SdkU3d.setUserInfo("USERINFO_NAME", uni.RoleName);
        SdkU3d.setUserInfo("USERINFO_GRADE", uni.RoleLevel);
        SdkU3d.setUserInfo("USERINFO_HOSTID", uni.ServerId);
        SdkU3d.ntUpLoadUserInfo();
    }
}
