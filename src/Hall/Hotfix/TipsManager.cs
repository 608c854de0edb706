/*
 * Shows queued text tips one at a time: ShowTips only enqueues, and Update opens at most one tip
 * form per 0.2-second interval. Each opened form gets its message, starts at the origin, slides up
 * 200 units over 0.8 seconds, and is closed by its serial id one interval after the slide ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameFramework.UI;
using UnityGameFramework.Runtime;
using Main;

namespace Hall.Hotfix
{
    public class TipsManager : SingleMono<TipsManager>
    {
        private Queue<string> m_WaitUseTips = new Queue<string>();
        private float m_loadInterval = 0.2f;
        private float m_time;

        private void Update()
        {
            m_time += Time.deltaTime;
            if (m_time >= m_loadInterval)
            {
                // The timer restarts at zero rather than keeping the overshoot, so tips open at
                // least 0.2 seconds apart.
                m_time = 0;
                LoadTips();
            }
        }
        public void ShowTips(string msg)
        {
            m_WaitUseTips.Enqueue(msg);
        }
        private void LoadTips()
        {
            if (m_WaitUseTips.Count > 0)
            {
                // Each open takes its message off the queue at once, so a form that loads for longer
                // than the interval is not opened twice for one message.
                string msg = m_WaitUseTips.Dequeue();
                Main.GameEntry.UI.OpenUIForm("Assets/Hall/Base/Prefabs/TipTextView.prefab", "Top", form => OnOpenUIFormSuccess(form, msg));
            }
        }
        private void OnOpenUIFormSuccess(IUIForm form, string msg)
        {
            UIForm uform = form as UIForm;
            // Only a form with a TipTextView is shown and animated, and its close is scheduled
            // from the tween's completion.
            var tip = uform.GetComponent<TipTextView>();
            if (tip)
            {
                tip.ShowTips(msg);
                var rect = tip.transform as RectTransform;
                rect.anchoredPosition = Vector2.zero;
                rect.DOBlendableLocalMoveBy(new Vector3(0, 200, 0), 0.8f).OnComplete(() =>
                {
                    StartCoroutine(CloseTip(uform));
                });
            }
        }
        IEnumerator CloseTip(UIForm uform)
        {
            yield return new WaitForSeconds(m_loadInterval);
            Main.GameEntry.UI.CloseUIForm(uform.SerialId);
        }
    }
}
