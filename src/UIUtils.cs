using System;
using DG.Tweening;

public class UIUtils
{
    /// <summary>
    /// A started sequence takes no more tweens, so each fade gets a new sequence, whose OnComplete runs
    /// that fade's action.
    /// </summary>
    private static Sequence fadeSequence = DOTween.Sequence();


    public static void CanvasGroupGradient(UnityEngine.CanvasGroup canvasgroup, float start, float end, float time, Action action)
    {
        fadeSequence = DOTween.Sequence();
        fadeSequence.Append(DOTween.To((value) =>
        {
            canvasgroup.alpha = value;
        }, start, end, time)).OnComplete(() =>
        {
            action?.Invoke();
        });
    }
    
}
