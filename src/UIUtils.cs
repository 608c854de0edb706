using System;
using DG.Tweening;

public class UIUtils
{
    /// <summary>
    /// All fades share one static sequence. OnComplete sets that sequence's single callback, so the
    /// latest action replaces earlier ones.
    /// </summary>
    private static Sequence scrollSequence = DOTween.Sequence();


    public static void CanvasGroupGradient(UnityEngine.CanvasGroup canvasgroup, float start, float end, float time, Action action)
    {
        scrollSequence.Append(DOTween.To((value) =>
        {
            canvasgroup.alpha = value;
        }, start, end, time)).OnComplete(() =>
        {
            action?.Invoke();
        });
    }
    
}
