/*
 * Runs many repeating timers from one per-frame Update. AddTimerEvent takes a TimerInfo from a
 * pool, gives it a random 64-bit id and appends it to the active list. Update adds the frame time
 * to each running entry and calls its callback with that id each time its interval elapses.
 * Cancelling or finishing only sets isRecycle, and entries are reset and moved back to the pool in
 * a sweep every RecycleTime seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Hall.Hotfix
{
    /// <summary>
    /// 多个计时器工具
    /// </summary>
    public class TimerInfo
    {
        /// <summary>
        /// The time field is the interval in seconds, and cdTime is the time gathered toward the
        /// next callback.
        /// </summary>
        public float time = 0;

        public Action<long> callback;

        public int loopTimes = 0; //如果loopTimes等于0，循环次数无限 如果填了1，那就是循环一次 
        /// <summary>
        /// Counts the callbacks delivered so far; the timer is flagged for recycling when this
        /// reaches loopTimes.
        /// </summary>
        public int arriveLoopTimes = 0;

        public long id = 0;

        /// <summary>
        /// A stopped timer stays in the list but gathers no time until it is resumed.
        /// </summary>
        public bool isStop = false;

        public float cdTime = 0;

        /// <summary>
        /// Set on cancel or after the last loop; such entries are skipped by Update and only
        /// removed at the next sweep.
        /// </summary>
        public bool isRecycle = false;
        public object obj;
        /// <summary>
        /// Returns every field to its initial value so a pooled entry carries no callback, id or
        /// owner into its next use.
        /// </summary>
        public void Reset()
        {
            time = 0;
            callback = null;
            loopTimes = 0;
            arriveLoopTimes = 0;
            id = 0;
            isStop = false;
            cdTime = 0;
            isRecycle = false;
            obj = null;
        }
    }


    /// <summary>
    /// Pooled repeating timers ticked every frame. Removal is deferred: cancelled or finished
    /// timers are flagged and swept every RecycleTime seconds.
    /// </summary>
    public class TimerManager : SingleMono<TimerManager>
    {
        private Queue<TimerInfo> m_UnUseQueue = new Queue<TimerInfo>();
        //正在使用的计时器列表
        private List<TimerInfo> m_TimeInfoList = new List<TimerInfo>();

        private const float RecycleTime = 3;
        private float m_RecycleTime = 0;

        /// <summary>
        /// 获取可以使用的TIMERINFO
        /// </summary>
        /// <returns></returns>
        private TimerInfo GetTimeInfo()
        {
            //如果不用的可以使用
            if (m_UnUseQueue.Count > 0)
            {
                return m_UnUseQueue.Dequeue();
            }
            else
            {
                return new TimerInfo();
            }
        }

        public long AddTimerEvent(object obj, float time, Action<long> callback, int times = 0)
        {
            TimerInfo info = GetTimeInfo();

            // The id is the only handle for the id-based cancel, stop, resume and reset calls.
            long id = Utils.NewGuidId();

            info.callback = callback;
            info.time = time;
            info.loopTimes = times;
            info.id = id;
            // The obj value is only a grouping key, which CancelTimerEvent(object) compares by
            // reference.
            info.obj = obj;
            m_TimeInfoList.Add(info);
            return id;
        }

        //取消计时器
        public void CancelTimerEvent(long id)
        {
            // 0 is the id a reset TimerInfo holds, so it never names a live timer.
            if (id == 0) return;

            for (int i = 0; i < m_TimeInfoList.Count; i++)
            {
                if (m_TimeInfoList[i].id == id)
                {
                    m_TimeInfoList[i].isRecycle = true;
                    return;
                }
            }
        }

        //取消计时器
        public void CancelTimerEvent(object obj)
        {
            // Flags every timer added with this obj, not only the first match.
            for (int i = 0; i < m_TimeInfoList.Count; i++)
            {
                if (m_TimeInfoList[i].obj == obj)
                {
                    m_TimeInfoList[i].isRecycle = true;
                }
            }
        }

        //停止计时器
        public void StopTimerEvent(long id)
        {
            if (id == 0) return;

            for (int i = 0; i < m_TimeInfoList.Count; i++)
            {
                if (m_TimeInfoList[i].id == id)
                {
                    m_TimeInfoList[i].isStop = true;
                    return;
                }
            }
        }

        //恢复计时器
        public void CancelStopTimerEvent(long id)
        {
            if (id == 0) return;

            for (int i = 0; i < m_TimeInfoList.Count; i++)
            {
                if (m_TimeInfoList[i].id == id)
                {
                    m_TimeInfoList[i].isStop = false;
                    // Resuming clears cdTime, so the next callback comes one full interval later.
                    m_TimeInfoList[i].cdTime = 0;
                    return;
                }
            }
        }

        //重设计计时器
        public long ResetCDTimeTimer(long id)
        {
            if (id == 0) return id;

            for (int i = 0; i < m_TimeInfoList.Count; i++)
            {
                if (m_TimeInfoList[i].id == id)
                {
                    // Restarts the countdown of every entry with this id; the id is returned
                    // unchanged.
                    m_TimeInfoList[i].cdTime = 0;
                }
            }
            return id;
        }


        private void Update()
        {
            m_RecycleTime += Time.deltaTime;
            for (int i = 0; i < m_TimeInfoList.Count; i++)
            {
                if (m_TimeInfoList[i].isRecycle == false && m_TimeInfoList[i].isStop == false)
                {
                    if (m_TimeInfoList[i].loopTimes == 0)
                    {
                        //时间先加上            
                        m_TimeInfoList[i].cdTime += Time.deltaTime;
                        //如果时间大于等于递减时间                        
                        if (m_TimeInfoList[i].cdTime >= m_TimeInfoList[i].time)
                        {
                            //时间归0                            
                            m_TimeInfoList[i].cdTime -= m_TimeInfoList[i].time;
                            if (m_TimeInfoList[i].callback != null)
                            {
                                m_TimeInfoList[i].callback.Invoke(m_TimeInfoList[i].id);
                            }
                        }
                    }
                    else
                    {
                        if (m_TimeInfoList[i].arriveLoopTimes < m_TimeInfoList[i].loopTimes)
                        {
                            m_TimeInfoList[i].cdTime += Time.deltaTime;
                            //如果时间大于等于递减时间                        
                            if (m_TimeInfoList[i].cdTime >= m_TimeInfoList[i].time)
                            {
                                //时间归0    
                                m_TimeInfoList[i].cdTime -= m_TimeInfoList[i].time;
                                ++m_TimeInfoList[i].arriveLoopTimes;
                                if (m_TimeInfoList[i].callback != null)
                                {
                                    m_TimeInfoList[i].callback.Invoke(m_TimeInfoList[i].id);
                                }
                            }
                            // With loopTimes 3, the third callback sets arriveLoopTimes to 3 and
                            // flags the timer.
                            if (m_TimeInfoList[i].arriveLoopTimes >= m_TimeInfoList[i].loopTimes)
                            {
                                m_TimeInfoList[i].isRecycle = true;
                            }
                        }
                    }

                }
            }

            //没帧大于3秒就去回收一次
            if (m_RecycleTime >= RecycleTime)
            {
                // Keeps the remainder, so the sweep stays on a 3-second rhythm.
                m_RecycleTime -= RecycleTime;
                for (int i = 0; i < m_TimeInfoList.Count; i++)
                {
                    if (m_TimeInfoList[i].isRecycle)
                    {
                        TimerInfo info = m_TimeInfoList[i];
                        info.Reset(); //重置
                        m_UnUseQueue.Enqueue(info);  // 加入备用列表
                        m_TimeInfoList.RemoveAt(i); //移除
                        // Steps back after RemoveAt so the entry that moved into slot i is checked
                        // too.
                        i--;
                    }
                }
            }
        }
        private void OnDestroy()
        {
            m_UnUseQueue.Clear();
            m_TimeInfoList.Clear();
        }
    }
}
