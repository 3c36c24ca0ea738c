/*
 * Fills a result entry with the opponent's name and keeps their viewer id, so the add-friend
 * button can send a request for that player. init has to run before the button is pressed.
 */
using UnityEngine;

public class OCFastCompetitionMyResult : MonoBehaviour
{
    public UITexture emblem;        // 头像
    public UITexture rankIcon;      // rank图标
    public UILabel playerName;      // 玩家名字
    public UITexture degree;        // 阶位图
    public GameObject btnAddFriend; // 加好友按钮
    
    private int viewID;             // 对战玩家viewID

    // 初始化
    public void init(OCFastCompetitionResultDetail result)
    {
        playerName.text = result.name;
        viewID = result.viewID;

        UIEventListener.Get(btnAddFriend).onClick = AddFriend;
    }

    /// <summary>
    /// 申请对战玩家好友
    /// </summary>
    /// <param name="go">按钮</param>
    private void AddFriend(GameObject go)
    {
        // Plays the confirm sound and then asks the competition manager to send a friend request
        // to the stored viewer id.
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        OCFastCompetitionManager.GetInstance().ApplyFriend(viewID);
    }
}
