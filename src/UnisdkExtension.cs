/*
 * Extension methods on UnisdkMgr hand channel-specific work to another class by reflection. Each
 * one builds a class name from App_channel plus "Mgr" (for example, "yykj" becomes "yykjMgr"),
 * creates a fresh instance through its parameterless constructor, and calls one public no-argument
 * method by name. A new instance is made on every call, so the channel classes keep no state
 * between calls. When the type, the instance or the method is not found, the call does nothing;
 * only GetExLoginParam logs which step failed.
 */
using System;
using System.Collections.Generic;

public static class UnisdkExtension//后续的业务代码都应该写到UnisdkExtension类，在此类中直接调用代理类（xiaomi_appMgr.cs）中的实现
{
    #region 599平台专属接口
    #region 获取扩展账号登录参数
    /**
     * 可选接口
     * 
     * 断线重连时，允许登录的参数
     * 返回值类型 为List类型
     * 此时需要构建一个内容为渠道参数；渠道参数的值的的List
     * 
     */
    public static List<string> GetExLoginParam(this UnisdkMgr uniMgr)
    {
        string name = uniMgr.App_channel + "Mgr";

        UnisdkMgr.GetInstance().Log("GetExLoginParam name : " + name);
        List<string> result = new List<string>();

        // Type.GetType with a name that is not assembly-qualified searches only the calling
        // assembly and the core library. The built name carries no namespace, so the channel class
        // must sit in the global namespace of this assembly.
        System.Type type = System.Type.GetType(name);

        if (type != null)
        {
            object obj = type.Assembly.CreateInstance(name);
            if (obj != null)
            {
                // GetMethod by name alone throws AmbiguousMatchException if the channel class
                // overloads this method.
                System.Reflection.MethodInfo memberInfo = obj.GetType().GetMethod("GetExtensionParam");
                if (memberInfo != null)
                {
                    UnisdkMgr.GetInstance().Log("GetExLoginParam memberInfo != null" + name);
                    //调用函数
                    object str = obj.GetType().InvokeMember("GetExtensionParam", System.Reflection.BindingFlags.InvokeMethod, null, obj, null);
                    if (str != null)
                    {
                        UnisdkMgr.GetInstance().Log("GetExLoginParam str != null : " + name);
                        // The returned value must be a List<string>; any other type makes this
                        // cast throw InvalidCastException.
                        result = (List<string>)str;
                    }
                    else
                    {
                        UnisdkMgr.GetInstance().Log("GetExLoginParam str is null : " + name);
                    }
                }
                else
                {
                    UnisdkMgr.GetInstance().Log("GetExLoginParam memberInfo is null : " + name);
                }
            }
            else
            {
                UnisdkMgr.GetInstance().Log("GetExLoginParam Assembly.CreateInstance is null : " + name);
            }
        }
        else
        {
            UnisdkMgr.GetInstance().Log("GetExLoginParam GetType is null : " + name);
        }

        // The list is empty whenever the type, the instance, the method or the returned value is
        // missing.
        return result;
    }
    #endregion

    /**
     * 扩展方法
     * 
     * 进入游戏之前上传用户信息
     * 
     * 该方法在进入游戏之前调用，当用户游戏账号角色关联成功后，需要将用户信息同步一次日服
     * 
     */
    public static void BeforeCheckOrderEx(this UnisdkMgr uniMgr)
    {
        string name = uniMgr.App_channel + "Mgr";
        System.Type type = System.Type.GetType(name);

        if (type != null)
        {
            object obj = type.Assembly.CreateInstance(name);
            if (obj != null)
            {
                // The method is looked up without the Ex suffix, so the channel class must name it
                // BeforeCheckOrder.
                System.Reflection.MethodInfo memberInfo = obj.GetType().GetMethod("BeforeCheckOrder");
                if (memberInfo != null)
                {
                    //调用函数
                    obj.GetType().InvokeMember("BeforeCheckOrder", System.Reflection.BindingFlags.InvokeMethod, null, obj, null);
                }
            }
        }
    }


    /**
     * 扩展方法
     * 
     * 进入游戏之后上传用户信息
     * 
     * 该方法在进入游戏之后调用，当用户第一次进入游戏后，需上传用户信息(角色数据上报)到客户端
     * 
     */
    public static void OnEnterServerEx(this UnisdkMgr uniMgr)
    {
        string name = uniMgr.App_channel + "Mgr";
        System.Type type = System.Type.GetType(name);

        if (type != null)
        {
            object obj = type.Assembly.CreateInstance(name);
            if (obj != null)
            {
                // If the channel class has no public OnEnterServer method, this call does nothing.
                System.Reflection.MethodInfo memberInfo = obj.GetType().GetMethod("OnEnterServer");
                if (memberInfo != null)
                {
                    //调用函数
                    obj.GetType().InvokeMember("OnEnterServer", System.Reflection.BindingFlags.InvokeMethod, null, obj, null);
                }
            }
        }
    }

    #region
    /**
     * 扩展方法
     * 
     * 退出游戏的回调
     * 
     * 该方法在进入游戏退出时调用
     * 
     */
    public static void OnQuitEx(this UnisdkMgr uniMgr)
    {
        string name = uniMgr.App_channel + "Mgr";
        System.Type type = System.Type.GetType(name);

        if (type != null)
        {
            object obj = type.Assembly.CreateInstance(name);
            if (obj != null)
            {
                // Unlike the other two dispatchers, this one looks up a method that keeps the Ex
                // suffix, OnQuitEx.
                System.Reflection.MethodInfo memberInfo = obj.GetType().GetMethod("OnQuitEx");
                if (memberInfo != null)
                {
                    //调用函数
                    obj.GetType().InvokeMember("OnQuitEx", System.Reflection.BindingFlags.InvokeMethod, null, obj, null);
                }
            }
        }
    }
    #endregion

    #endregion
}
