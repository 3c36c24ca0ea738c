/*
 * On Awake, parses a fixed JSON string with LitJson and logs the value of its "code" field.
 */
using UnityEngine;
using LitJson;

public class NgShareTestUtils :MonoBehaviour {

	// Use this for initialization
	void Awake () {
        Test();
	}

    void Test()
    {
        string str = "{\"code\":200},\"url\":\"https://www.baidu.com\",\"text\":null,\"share_sina_open\":1,\"share_wechat_open\":1,\"share_friend_open\":1}";
        LogHelper.Log("Test111111111111111");
        JsonData jd = JsonMapper.ToObject(str);
        string code = jd["code"].ToString();
        LogHelper.Log("code:" + code);
    }

}
