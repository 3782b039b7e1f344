// SMSSDK stand-in (cn.SMSSDK.Unity): no SMS service; codes are printed to the console and answers come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace cn.SMSSDK.Unity
{
    public interface SMSSDKHandler
    {
        void onComplete(int action, object resp);
        void onError(int action, object resp);
    }

    public enum CodeType { Text = 0, Voice = 1 }

    public enum ActionType { GetCode = 1, Submit = 2, GetSupportedCountries = 3 }

    public class SMSSDK : MonoBehaviour
    {
        /// <summary>Last code made per phone number (kept for whoever checks it).</summary>
        public static readonly Dictionary<string, string> SentCodes = new Dictionary<string, string>();
        static readonly System.Random random = new System.Random();

        SMSSDKHandler handler;
        readonly List<Action> pending = new List<Action>();
        int askedFrame;

        public void init(string appKey, string appSecret, bool isWarn) { }

        public void setHandler(SMSSDKHandler handler) { this.handler = handler; }

        public void getCode(CodeType type, string phoneNumber, string zone, string tempCode)
        {
            string code = random.Next(0, 10000).ToString("D4");
            lock (SentCodes) SentCodes[phoneNumber] = code;
            Console.WriteLine("[SMS] code for " + phoneNumber + ": " + code);
            Register(phoneNumber, zone, code);
            Later(h => h.onComplete((int)ActionType.GetCode, "{\"phone\":\"" + phoneNumber + "\",\"zone\":\"" + zone + "\"}"));
        }

        public void commitCode(string phoneNumber, string zone, string code)
        {
            string sent;
            lock (SentCodes) SentCodes.TryGetValue(phoneNumber, out sent);
            if (sent != null && sent == code)
                Later(h => h.onComplete((int)ActionType.Submit, "{\"phone\":\"" + phoneNumber + "\",\"zone\":\"" + zone + "\"}"));
            else
                Later(h => h.onError((int)ActionType.Submit, "{\"status\":468,\"description\":\"wrong code\"}"));
        }

        /// <summary>Tells the game's server stand-in (GAME_SERVER, route /sms/code) which code was sent, so /user/phone
        /// can accept that code and refuse another, as the SMS service would answer the game's server.</summary>
        static void Register(string phone, string zone, string code)
        {
            string root = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(root)) root = "http://127.0.0.1:8090";
            string url = root.TrimEnd('/') + "/sms/code?p=" + Uri.EscapeDataString(phone ?? "") + "&z=" + Uri.EscapeDataString(zone ?? "") + "&c=" + code;
            // Told before getCode answers, so a code typed after the answer is always known to the server.
            try { http.GetAsync(url).GetAwaiter().GetResult().Dispose(); }
            catch (Exception e) { Console.WriteLine("[SMS] server not told: " + e.GetBaseException().Message); }
        }

        static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        void Later(Action<SMSSDKHandler> answer)
        {
            askedFrame = Time.frameCount;
            pending.Add(() => { if (handler != null) answer(handler); });
        }

        void Update()
        {
            if (pending.Count == 0 || askedFrame >= Time.frameCount) return;
            var due = pending.ToArray();
            pending.Clear();
            foreach (var a in due) a();
        }
    }
}
