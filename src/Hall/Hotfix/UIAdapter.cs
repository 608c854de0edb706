/*
 * Sizes a RectTransform to the safe area at Awake, anchors it at the bottom-left, and shifts it
 * right by half the width the safe area loses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hall.Hotfix
{
/// <summary>
/// Fits the UI inside the screen's safe area on devices with a notch.
/// </summary>
public class UIAdapter : MonoBehaviour
{
    [SerializeField]
    private RectTransform RectTransform;
    private void Awake()
    {
        //适配刘海屏 
        float ww = Screen.width;
        float width = ww - Screen.safeArea.width;
        if (RectTransform != null)
        {
            RectTransform.anchorMin = RectTransform.anchorMax = RectTransform.pivot = Vector2.zero;
            // Example: a 2400-wide screen with a 2280-wide safe area gives width 120 and an x
            // offset of 60, the same margin on both sides; y stays 0.
            RectTransform.anchoredPosition = new Vector2(width/2,0);
            RectTransform.sizeDelta = new Vector2(Screen.safeArea.width,Screen.safeArea.height);
        }
        print("ww  = " + ww);
        print("width = " + width);
        print("Screen.safeArea.width = " + Screen.safeArea.width);
        print("Screen.safeArea.height = " + Screen.safeArea.height);
    }
}
}
