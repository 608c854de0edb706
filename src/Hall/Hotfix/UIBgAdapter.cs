using UnityEngine;

namespace Hall.Hotfix
{
/// <summary>
/// Scales a background up from a 1920x1080 design so it covers the whole screen.
/// </summary>
public class UIBgAdapter : MonoBehaviour
{
    public const float UIAdapt_TargetWidth = 1920f;
    public const float UIAdapt_TargetHeight = 1080f;

    private void Awake()
    {
        var currentScreenWidth = Screen.width;
        var currentScreenHeight = Screen.height;
        
        // Scales when either dimension differs from the design size. A screen that matches one
        // dimension and is smaller in the other stays at scale 1.
        if (currentScreenHeight != UIAdapt_TargetHeight || currentScreenWidth != UIAdapt_TargetWidth)
        {
            var heightScale =  currentScreenHeight/UIAdapt_TargetHeight ;
            var widthScale =  currentScreenWidth/UIAdapt_TargetWidth ;

            // The larger ratio is used so the background covers the screen; e.g. 2400x1080 gives
            // max(1.0, 1.25) = 1.25.
            var scale = heightScale > widthScale ? heightScale : widthScale;
            
            //需要保证长度和高度一样 基于长或者高缩放
           gameObject.transform.localScale =  new Vector3(scale,scale,scale);
        }
    }
}
}
