/*
 * Caches the player's prop counts by prop id from hall messages. Init subscribes once to the
 * prop-update message and to logout. A prop update stores the new count and fires
 * UserPropChangeEventArgs, and logout runs Dispose, which unsubscribes and empties the cache.
 */
using System.Collections.Generic;
using GameFramework.Event;
using Main;

namespace Hall.Hotfix
{
public class PersonalInfoManager : SingleMono<PersonalInfoManager> {
    private Dictionary<int, long> m_PersonPropDic = new Dictionary<int, long>();
    private bool m_isinit;

    public long GetPropNumById(int propid)
    {
        if (m_PersonPropDic.ContainsKey(propid))
        {
            return m_PersonPropDic[propid];
        }
        else {
            // Unknown ids read as 0, the same as before any update has arrived.
            return 0;
        }
    }

    public void Init() {
        // The flag stops repeated Init calls from adding duplicate subscriptions; Dispose clears
        // it so a later login can subscribe again.
        if (m_isinit ) return;
        m_isinit = true;
        Subscribe();
    }

    private void Subscribe() {
       EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_PERSONAL_INFO, UNetWorkEventDef.SID_SC_USER_PROP, GameNetIdDef.HallNetId), SCUserPropChange);
        //取消监听
        GameEntry.Event.Subscribe(LoginOutEventArgs.EventId, LoginOut);
    }

    private void UnSubscribe() {
     EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_PERSONAL_INFO, UNetWorkEventDef.SID_SC_USER_PROP, GameNetIdDef.HallNetId), SCUserPropChange);
     GameEntry.Event.Unsubscribe(LoginOutEventArgs.EventId, LoginOut);
    }
    ///更新玩家道具信息
    private void SCUserPropChange(CSBuffer buffer) {
        // The leading int is read only to step past it; the prop id and its count follow.
        buffer.ReadInt();
        int propId = buffer.ReadInt();
        long nums = buffer.ReadInt64();

        GameEntry.Event.Fire(null, UserPropChangeEventArgs.Create(propId));
        //更新存储的玩家道具数量
        m_PersonPropDic[propId] = nums;
    }
    
    private void LoginOut(object sender, GameEventArgs args) {
        Dispose();
    }

    public override void Dispose() {
        m_isinit = false;
        UnSubscribe();
        //重置
        m_PersonPropDic.Clear();
    }
    //清除所有缓存
    public void Clear()
    {
        m_PersonPropDic.Clear();
    }
}
}
