/*
 * Routes messages by integer id to handlers and keeps each subscription in a pooled EventHelp
 * wrapper. Subscribe takes a wrapper from the pool or makes a new one. UnSubscribe and
 * UnAllSubscribe hand wrappers back through EnQueue. Fire calls the handlers listed under an id
 * and returns once-only handlers to the pool after they run. The network managers call Fire with
 * ids built from a message's mid, sid and netid.
 */
using Main;
using System;
using System.Collections.Generic;

namespace Hall.Hotfix
{
public class EventHelp
{
    public bool isOnce;
    public Action<CSBuffer> action;
}
public class EventManager
{
    private Queue<EventHelp> m_UnEvents = new Queue<EventHelp>();  //没有实例的缓冲队列，也就是废弃的对象

    private Dictionary<int, List<EventHelp>> m_EventDic = new Dictionary<int, List<EventHelp>>();

    private static EventManager m_instance;
    /// <summary>
    /// Created on first access and kept from then on; Dispose empties it but does not replace it.
    /// </summary>
    public static EventManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new EventManager();
            }
            return m_instance;
        }
    }

    //从缓冲队列中获取一个对象
    private EventHelp getEventHelp()
    {
        //如果缓冲中包含的数量大于0就调用队列的Dequeue（）弹出一个对象， 反之就实例   化一个返回
        if (m_UnEvents.Count > 0)
        {
            return m_UnEvents.Dequeue();
        }
        else
        {
            return new EventHelp();
        }
    }

    /// <summary>
    /// The same action may be added more than once, and it then runs once per entry. A null action
    /// is stored, and Fire skips it.
    /// </summary>
    public void Subscribe(int id, Action<CSBuffer> action = null, bool isonce = false)
    {
        EventHelp eh = getEventHelp();   //调用getEventHelp方法获取一个对象
        eh.action = action;
        eh.isOnce = isonce;
        if (m_EventDic.ContainsKey(id))  //如果事件字典包含当前事件id，就调用字典的Add方法添加一个事件
        {
            m_EventDic[id].Add(eh);
        }
        else
        {
            List<EventHelp> list = new List<EventHelp>();
            list.Add(eh);
            m_EventDic.Add(id, list);
        }
    }

    public void UnSubscribe(int id, Action<CSBuffer> action)
    {
        if (m_EventDic.ContainsKey(id))
        {
            // Removes only the first matching entry, compared by delegate equality, and returns it
            // to the pool.
            int index = -1;
            for (int i = 0; i < m_EventDic[id].Count; i++)
            {
                if (m_EventDic[id][i].action == action)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                EventHelp eh = m_EventDic[id][index];
                m_EventDic[id].RemoveAt(index);     //将这个事件从事件列表中移除
                EnQueue(eh);   //添加一个废弃的对象
            }
        }
    }

    //取消订阅所有事件
    public void UnAllSubscribe(int id)
    {
        if (m_EventDic.ContainsKey(id))
        {
            List<EventHelp> list = m_EventDic[id];
            for (int i = 0; i < list.Count; i++)
            {
                EnQueue(list[i]);
            }
            m_EventDic[id].Clear();
            m_EventDic.Remove(id);
        }
    }

    public void Fire(int id, CSBuffer msg)
    {
        if (m_EventDic.ContainsKey(id))
        {
            List<EventHelp> list = m_EventDic[id];
            // Walks a copy, so a handler may unsubscribe itself or another one; an entry that is
            // no longer in the list is passed over. Once-only handlers are recycled after they run.
            foreach (EventHelp eh in list.ToArray())
            {
                if (!list.Contains(eh))
                    continue;
                if(eh.action!=null)
                    eh.action(msg);
                if (eh.isOnce && list.Remove(eh))
                {
                    EnQueue(eh);
                }
            }
        }
    }

    //将废弃的对象添加到废弃队列
    private void EnQueue(EventHelp eh)
    {
        // Clearing the fields stops pooled entries from holding handler references, and a reused
        // entry starts as a plain subscription.
        eh.action = null;
        eh.isOnce = false;
        m_UnEvents.Enqueue(eh);
    }
    public void Dispose()
    {
        // Drops the pool and every subscription; the singleton itself stays.
        m_UnEvents.Clear();
        m_EventDic.Clear();
    }
}
}
