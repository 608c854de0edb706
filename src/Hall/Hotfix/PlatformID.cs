/*
 * Platform codes with fixed values: null 0, PC 1, iOS 2, Android 3, WebGL 4.
 */
using System;
using UnityEngine;

namespace Hall.Hotfix
{
    public enum PlatformID
    {
        E_PLATFORM_ID_NULL = 0,
        E_PLATFORM_ID_PC = 1,
        E_PLATFORM_ID_IOS = 2,
        E_PLATFORM_ID_ANDROID = 3,
        E_PLATFORM_ID_WEBGL = 4
    }
}
