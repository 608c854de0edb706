/*
 * Extends the UI button with click throttling and a long-press event. Pointer down records the
 * time, and Update polls every frame, firing the long-press event once the press has lasted longer
 * than m_LongPressTime. The flag it sets stops the click that follows from also reaching onClick.
 * Pointer up or exit ends the timing. Clicks that come sooner after the last accepted one than
 * ClickIntervalTime call IntervalNotEnoughCallback instead of onClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ExpandButton : Button
{
    /// <summary>
    /// 屏蔽点击间隔过小的事件。
    /// </summary>
    public float ClickIntervalTime;
    public float LastEffectiveClickTime;

    public ButtonClickedEvent IntervalNotEnoughCallback;

    #region PC长按模式

    [SerializeField]
    public float m_LongPressTime = 0.6f;

    public ButtonClickedEvent OnLongPress
    {
        get { return my_onLongPress; }
        set { my_onLongPress = value; }
    }

    public ButtonClickedEvent my_onLongPress;
    private bool m_IsStartPress; //是否开始记录时间
    private float m_CurPointDownTime; //当前按键按下状态的持续时间
    private bool m_LongPressTrigger; //是否已经进行了长按处理

    #endregion


    protected ExpandButton() {
        my_onLongPress = new ButtonClickedEvent();
        IntervalNotEnoughCallback = new ButtonClickedEvent();
    }

    private void Update() {
        CheckIsLongPress();
    }

    private void CheckIsLongPress() {
        if (my_onLongPress == null) return;

        // Example: a press at time 10.0 with the default 0.6 fires on the first frame after 10.6.
        // m_IsStartPress is cleared, so the event fires only once per press.
        if (m_IsStartPress && !m_LongPressTrigger && Time.time > m_CurPointDownTime + m_LongPressTime) {
            m_LongPressTrigger = true;
            m_IsStartPress = false;

            if (my_onLongPress != null)
                my_onLongPress.Invoke();
        }
    }

    public override void OnPointerDown(PointerEventData eventData) {
        if (!interactable || my_onLongPress == null)
            return;
        base.OnPointerDown(eventData);
        //开始计算按下的持续时间
        m_CurPointDownTime = Time.time;
        m_IsStartPress = true;
        //按键按下是并未触发长按效果
        m_LongPressTrigger = false;
    }

    public override void OnPointerUp(PointerEventData eventData) {
        //这种方式是解决不用管什么时候抬起，重置状态为统计长按时间
        eventData.clickCount = 1;
        base.OnPointerUp(eventData);
        m_IsStartPress = false;
    }

    public override void OnPointerExit(PointerEventData eventData) {
        base.OnPointerExit(eventData);
        if (!interactable || my_onLongPress == null)
            return;
        //按键离开时取消长按操作
        m_IsStartPress = false;
    }

    public override void OnPointerClick(PointerEventData eventData) {
        // The base handler is not called, so onClick is raised only through this check.
        if (m_LongPressTrigger == false && eventData.clickCount == 1 && interactable) {
            // realtimeSinceStartup ignores time scale. LastEffectiveClickTime moves only on clicks
            // that pass, so rejected clicks do not push the window further out.
            if (Time.realtimeSinceStartup - LastEffectiveClickTime >= ClickIntervalTime) {
                onClick?.Invoke();
                LastEffectiveClickTime = Time.realtimeSinceStartup;
            } else if (IntervalNotEnoughCallback != null) {
                IntervalNotEnoughCallback.Invoke();
            }
        }
    }
}
