/*
 * UI helpers used as extension methods. Two coroutines ease a CanvasGroup alpha or a Slider value
 * toward a target over a given time. GetUIForm finds an open form by asset name, optionally only
 * within one UI group, and returns its UGuiForm logic. The three DestroyUIForm overloads close a
 * form and record it in the shared waitDestroy set. OnCloseUIFormComplete, subscribed on demand,
 * then asks the UI form instance pool to release that form's handle and unsubscribes itself once
 * the set is empty.
 */
using GameFramework.Event;
using GameFramework.UI;
using System.Collections;
using System.Collections.Generic;
using UGuiForm = Main.UGuiForm;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Time = UnityEngine.Time;

namespace Main.Hotfix
{
    public static class UIExtension
    {
        /// <summary>
        /// Forms closed through DestroyUIForm whose close-complete event has not arrived yet;
        /// because it is a set, destroying one form twice keeps one entry.
        /// </summary>
        static HashSet<IUIForm> waitDestroy = new HashSet<IUIForm>();

        #region FadeToAlpha 渐变
        /// <summary>
        /// 渐变
        /// </summary>
        /// <param name="canvasGroup"></param>
        /// <param name="alpha">最终透明度</param>
        /// <param name="duration">渐变所需时间</param>
        /// <returns></returns>
        public static IEnumerator FadeToAlpha(this CanvasGroup canvasGroup, float alpha, float duration)
        {
            float time = 0f;
            float originalAlpha = canvasGroup.alpha;

            // Example: a duration of 0.5 with frames of 0.1 seconds gives t values of 0.2, 0.4 and
            // so on up to 1.0. Mathf.Lerp clamps t to 0..1, so an overshooting last frame doesn't
            // pass the target. With a duration of 0 or less, the loop is skipped.
            while (time < duration)
            {
                time += Time.deltaTime;

                canvasGroup.alpha = Mathf.Lerp(originalAlpha, alpha, time / duration);

                yield return new WaitForEndOfFrame();
            }

            // Sets the exact target, since the summed frame times rarely land on the duration.
            canvasGroup.alpha = alpha;
        }
        /// <summary>
        /// Same timing as FadeToAlpha, applied to the slider value; as an IEnumerator it only
        /// advances when run as a coroutine.
        /// </summary>
        public static IEnumerator SmoothValue(this Slider slider, float value, float duration)
        {
            float time = 0f;
            float originalValue = slider.value;

            while (time < duration)
            {
                time += Time.deltaTime;

                slider.value = Mathf.Lerp(originalValue, value, time/duration);
                yield return new WaitForEndOfFrame();
            }

            slider.value = value;
        }
        #endregion

        public static UGuiForm GetUIForm(this UIComponent uiComponent, string assetName, string uiGroupName = null)
        {
            UnityGameFramework.Runtime.UIForm uiForm = null;
            // Without a group name, the whole UI component is searched for a form with that asset
            // name.
            if (string.IsNullOrEmpty(uiGroupName))
            {
                uiForm = uiComponent.GetUIForm(assetName);
                if (uiForm == null)
                {
                    return null;
                }
                // Null when the form's logic is not a UGuiForm.
                return uiForm.Logic as UGuiForm;
            }

            IUIGroup uiGroup = uiComponent.GetUIGroup(uiGroupName);
            if (uiGroup == null)
            {
                return null;
            }

            // The group returns the interface, so the as cast gives null for a form of another
            // type.
            uiForm = uiGroup.GetUIForm(assetName) as UnityGameFramework.Runtime.UIForm;
            if (uiForm == null)
            {
                return null;
            }
            return uiForm.Logic as UGuiForm;
        }

        public static void CloseUIForm(this UIComponent uiComponent, UGuiForm uiForm)
        {
            uiComponent.CloseUIForm(uiForm.UIForm);
        }

        public static void DestroyUIForm(this UIComponent uiComponent, UnityGameFramework.Runtime.UIForm uiForm, object userData = null)
        {
            if (uiForm == null)
            {
                return;
            }
            // Subscribes only if not yet subscribed. OnCloseUIFormComplete unsubscribes when the last
            // waiting form is done, so forms destroyed together share one subscription.
            if (!GameEntry.Event.Check(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete))
            {
                GameEntry.Event.Subscribe(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete);
            }
            // Recorded before the close is requested, so the completion handler can match the
            // form.
            waitDestroy.Add(uiForm);
            uiComponent.CloseUIForm(uiForm, userData);

        }

        /// <summary>
        /// 使用序列Id销毁界面
        /// </summary>
        /// <param name="uiComponent"></param>
        /// <param name="serialId"></param>
        /// <param name="userData"></param>
        public static void DestroyUIForm(this UIComponent uiComponent, int serialId, object userData = null)
        {
            // Looks the form up by serial id; an unknown id returns without subscribing or closing
            // anything.
            UnityGameFramework.Runtime.UIForm uiForm = GameEntry.UI.GetUIForm(serialId);
            if (uiForm == null)
            {
                return;
            }
            if (!GameEntry.Event.Check(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete))
            {
                GameEntry.Event.Subscribe(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete);
            }
            waitDestroy.Add(uiForm);
            uiComponent.CloseUIForm(uiForm, userData);
        }

        /// <summary>
        /// 使用资源名称销毁界面
        /// </summary>
        /// <param name="uiComponent"></param>
        /// <param name="uiFormAssetName"></param>
        /// <param name="userData"></param>
        public static void DestroyUIForm(this UIComponent uiComponent, string uiFormAssetName, object userData = null)
        {
            // Lookup by asset name yields a single open form of that asset, so only that form is
            // destroyed.
            UnityGameFramework.Runtime.UIForm uiForm = GameEntry.UI.GetUIForm(uiFormAssetName);
            if (uiForm == null)
            {
                return;
            }
            if (!GameEntry.Event.Check(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete))
            {
                GameEntry.Event.Subscribe(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete);
            }
            waitDestroy.Add(uiForm);
            uiComponent.CloseUIForm(uiForm, userData);
        }


        public static void OnCloseUIFormComplete(object  sender, GameEventArgs e)
        {
            CloseUIFormCompleteEventArgs ne = (CloseUIFormCompleteEventArgs)e;
            // Forms closed the ordinary way raise this event too and are ignored here.
            if (!waitDestroy.Contains(ne.UIForm))
            {
                return;
            }
            // Asks the UI form instance pool to release the closed form's handle.
            GameEntry.ObjectPool.GetObjectPool<GameFramework.UI.UIManager.UIFormInstanceObject>().ReleaseObject(ne.UIForm.Handle);

            waitDestroy.Remove(ne.UIForm);
            // Once nothing is waiting, the handler unsubscribes itself; the next DestroyUIForm
            // subscribes it again.
            if (waitDestroy.Count == 0)
            {
                GameEntry.Event.Unsubscribe(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete);
            }

        }

    }
}
