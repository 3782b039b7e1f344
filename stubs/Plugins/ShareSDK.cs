// ShareSDK stand-in (cn.sharesdk.unity3d): no share service; each share request is answered on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { Unknown = 0, SinaWeibo = 1, QZone = 6, WeChat = 22, WeChatMoments = 23, QQ = 24 }

    public enum ResponseState { Begin = 0, Success = 1, Fail = 2, Cancel = 3 }

    public enum ContentType { Auto = 0, Text = 1, Image = 2, News = 4 }

    public class ShareContent
    {
        public readonly Hashtable fields = new Hashtable();
        public void SetTitle(string v) { fields["title"] = v; }
        public void SetTitleUrl(string v) { fields["titleUrl"] = v; }
        public void SetSite(string v) { fields["site"] = v; }
        public void SetSiteUrl(string v) { fields["siteUrl"] = v; }
        public void SetUrl(string v) { fields["url"] = v; }
        public void SetImageUrl(string v) { fields["imageUrl"] = v; }
        public void SetImagePath(string v) { fields["imagePath"] = v; }
        public void SetText(string v) { fields["text"] = v; }
        public void SetComment(string v) { fields["comment"] = v; }
        public void SetShareType(int v) { fields["shareType"] = v; }
        public void SetEnableClientShare(bool v) { fields["clientShare"] = v; }
    }

    public class PlatformDevInfo
    {
        public bool BypassApproval;
    }

    public class DevInfoSet
    {
        public PlatformDevInfo wechat = new PlatformDevInfo();
        public PlatformDevInfo wechatMoments = new PlatformDevInfo();
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        /// <summary>Result of the next shares; null = environment GAME_SHARE_RESULT (fail|cancel), else success.</summary>
        public static ResponseState? Result;

        public DevInfoSet devInfo = new DevInfoSet();
        public EventHandler shareHandler;

        int lastReqID;
        readonly List<KeyValuePair<int, int>> pending = new List<KeyValuePair<int, int>>(); // (reqID, frame asked)

        public void RefreshPlatformConfig() { }

        /// <summary>
        /// No menu is shown, and platforms, content, x and y are ignored. The answer comes on a
        /// later frame from Update, and it always names WeChat. The real ShareSDK opens a platform
        /// menu and reports the platform that the user chose.
        /// </summary>
        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            lastReqID++;
            pending.Add(new KeyValuePair<int, int>(lastReqID, Time.frameCount));
            return lastReqID;
        }

        void Update()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                if (pending[i].Value >= Time.frameCount) continue;
                int reqID = pending[i].Key;
                pending.RemoveAt(i--);
                ResponseState state = Result ?? FromEnvironment();
                Hashtable data = state == ResponseState.Success ? new Hashtable()
                    : state == ResponseState.Fail ? new Hashtable { { "error_msg", "share failed (stand-in)" } } : null;
                if (shareHandler != null) shareHandler(reqID, state, PlatformType.WeChat, data);
            }
        }

        static ResponseState FromEnvironment()
        {
            string v = Environment.GetEnvironmentVariable("GAME_SHARE_RESULT");
            if (string.Equals(v, "fail", StringComparison.OrdinalIgnoreCase)) return ResponseState.Fail;
            if (string.Equals(v, "cancel", StringComparison.OrdinalIgnoreCase)) return ResponseState.Cancel;
            return ResponseState.Success;
        }
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json) { return System.Text.Json.JsonSerializer.Serialize(json); }
    }
}
