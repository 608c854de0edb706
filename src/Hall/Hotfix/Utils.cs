/*
 * Static helpers used across the hall code: regex checks for phone numbers and email addresses, a
 * 64-bit id taken from a new GUID, an image download coroutine, numeric and platform identifiers,
 * PlayerPrefs string storage, thousands separators for amounts, and a one-shot Spine animation
 * call. The methods share no state and each can be called on its own.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

using UnityEngine.Networking;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;
using GameFramework.Resource;
using Camera = UnityEngine.Camera;
using IntPtr = System.IntPtr;

namespace Hall.Hotfix
{
    public class Utils
    {

        #region 常量
        /// <summary>
        /// Phone accepts exactly 11 digits, or 852 followed by 8 digits. PhoneOrEmail only accepts
        /// 11 digits starting with 1 for its phone part, so the two checks can disagree.
        /// </summary>
        const string Phone = @"(^\d{11}$)|(^852\d{8}$)";                  //电话
        const string Email = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"; //邮箱
        const string PhoneOrEmail = @"(^1[0-9]{10}$)|(^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$)"; //电话或邮箱
        #endregion

        /// <summary>
        /// 校验手机或者邮箱
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool CheckPhoneOrMail(string str)
        {
            // Null or empty input is rejected before Regex.IsMatch, which throws on null.
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            if (Regex.IsMatch(str, PhoneOrEmail))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 校验手机
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool CheckPhone(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            if (Regex.IsMatch(str, Phone))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 校验邮箱
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool CheckEmail(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            if (Regex.IsMatch(str, Email))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取唯一ID
        /// </summary>
        /// <returns></returns>
        public static long NewGuidId()
        {
            // Takes the first 8 bytes of a new GUID, read as a long; the value can be negative.
            byte[] buffer = Guid.NewGuid().ToByteArray();
            long code = BitConverter.ToInt64(buffer, 0);
            return code;
        }


        /// <summary>
        /// This is a coroutine, so the caller must run it with StartCoroutine. loadSuccess receives
        /// the texture on success and null on any request error, and the request is disposed after
        /// the callback returns.
        /// </summary>
        public static IEnumerator SendLoadImgRequest(string url, Action<Texture2D> loadSuccess = null)
        {
            using (UnityWebRequest request = new UnityWebRequest(url))
            {
                // Passing true asks for a readable texture, so its pixels can be read on the CPU.
                DownloadHandlerTexture handlerTexture = new DownloadHandlerTexture(true);
                request.downloadHandler = handlerTexture;
                yield return request.SendWebRequest();
                if (String.IsNullOrEmpty(request.error) == true)
                {
                    var texture = handlerTexture.texture;
                    loadSuccess?.Invoke(texture);
                }
                else
                {
                    loadSuccess?.Invoke(null);
                }
            }

        }

        public static int ReturnMsgEventId(int mid, int sid, int netid)
        {

            // With mid 3, sid 12 and netid 0 the result is 30012; results stay distinct across mid
            // values only while sid + netid is below 10000.
            return mid * 10000 + sid + netid;

        }


        public static ushort GetPlatformID()
        {
            ushort id = 0;
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    id = (ushort)PlatformID.E_PLATFORM_ID_IOS;
                    break;
                case RuntimePlatform.Android:
                    id = (ushort)PlatformID.E_PLATFORM_ID_ANDROID;
                    break;
                case RuntimePlatform.WebGLPlayer:
                    id = (ushort)PlatformID.E_PLATFORM_ID_WEBGL;
                    break;
                case RuntimePlatform.WindowsPlayer:
                // The Windows editor reports as PC here, but GetMachineCode puts it in its default
                // branch.
                case RuntimePlatform.WindowsEditor:
                    id = (ushort)PlatformID.E_PLATFORM_ID_PC;
                    break;
                default:
                    id = (ushort)PlatformID.E_PLATFORM_ID_NULL;
                    break;
            }
            return id;
        }

        public static string GetMachineCode()
        {
            // The device identifier gets a fixed prefix chosen by platform; any platform not
            // listed gets the shared default prefix.
            string code = SystemInfo.deviceUniqueIdentifier;
            string machineCode = string.Empty;
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    machineCode = string.Format("obvanoios{0}", code);
                    break;
                case RuntimePlatform.Android:
                    machineCode = string.Format("obvanoandroid{0}", code);
                    break;
                case RuntimePlatform.WebGLPlayer:
                    machineCode = string.Format("obvanowebgl{0}", code);
                    break;
                case RuntimePlatform.WindowsPlayer:
                    machineCode = string.Format("obvanoWIN{0}", code);
                    break;
                default:
                    machineCode = string.Format("obvano{0}", code);
                    break;
            }
            return machineCode;
        }


        #region PlayerPrefs数据存储

        /// <summary>
        /// These are thin wrappers over PlayerPrefs strings; GetCacheData returns value when the
        /// key is not stored.
        /// </summary>
        public static void SetCacheData(string key, string value = "")
        {
            PlayerPrefs.SetString(key, value);
        }

        public static string GetCacheData(string key, string value = "")
        {
            return PlayerPrefs.GetString(key, value);
        }

        #endregion

        #region 数据转换

        /// <summary>
        /// 转换金币数量格式
        /// </summary>
        /// <param name="num"></param>
        /// <returns>"10,200,300"</returns>
        public static string Gold(long num)
        {
            string str = num.ToString();
            if (!string.IsNullOrEmpty(str))
            {
                // Commas are inserted from the right every three digits, stopping before a leading
                // minus: -1234567 gets a comma at 5 then at 2, giving -1,234,567, and 123 gets
                // none.
                int signLength = str[0] == '-' ? 1 : 0;
                for (int i = str.Length - 3; i > signLength; i -= 3)
                {
                    str = str.Insert(i, ",");
                }
                return str;
            }
            return "0";
        }

        #endregion


        /// <summary>
        /// 播放一次
        /// </summary>
        /// <param name="skeletonGraphic"></param>
        /// <param name="animationName"></param>
        /// <param name="onComplete"></param>
        public static void PlaySkeletonGraphicAni(SkeletonGraphic skeletonGraphic, string animationName, Action onComplete = null, bool loop = false)
        {
            if (skeletonGraphic == null)
            {
                return;
            }
            // Track 0 is replaced and the time scale set to 1, so a paused or slowed skeleton
            // plays at normal speed.
            skeletonGraphic.AnimationState.SetAnimation(0, animationName, loop);
            skeletonGraphic.AnimationState.TimeScale = 1;
            Spine.AnimationState.TrackEntryDelegate completeHandler = null;
            // The handler removes itself after its first call, so onComplete runs once even when
            // loop is true; exceptions from onComplete are swallowed so the removal still happens.
            completeHandler = new Spine.AnimationState.TrackEntryDelegate((track) =>
            {
                try
                {
                    onComplete?.Invoke();
                }
                catch (Exception)
                {
                }
                skeletonGraphic.AnimationState.Complete -= completeHandler;
            });
            skeletonGraphic.AnimationState.Complete += completeHandler;
        }

    }

}
