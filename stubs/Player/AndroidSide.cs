// Stand-in for the Android side of the game (the GardenActivity that SDKUtil reaches through AndroidJavaClass):
// sign-in, rewarded videos (a plain ad stand-in), billing (always unpaid unless a test's own call sets PayResult)
// and the exit dialog. Answers come back as messages to the GameObject named by setResponseGameObject, a frame later.
using System;
using UnityEngine;
using UnityEngine.Headless;

namespace PlayerHost
{
    public static class AndroidSide
    {
        /// <summary>What the billing stand-in answers to "pay"; only a test's own call may change it.</summary>
        public static string PayResult = "failed";

        static string responseObject = "SDKUtil";

        /// <summary>The account id the sign-in answers: the GAME_ACCOUNT setting, else one fixed id for this machine.</summary>
        public static string Account
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("GAME_ACCOUNT");
                return string.IsNullOrEmpty(id) ? "device-" + Environment.MachineName : id;
            }
        }

        public static void Install()
        {
            AndroidBridge.Register(Application.identifier + ".GardenActivity", Call);
        }

        static object Call(string method, object[] args)
        {
            switch (method)
            {
                case "setResponseGameObject": responseObject = (string)args[0]; break;
                case "login": Answer("OnLogin", Account); break;
                case "logout": Answer("OnLogout", ""); break;
                case "hasRewardVideo": Answer("OnAdsResult", "ready"); break;
                case "showRewardVideo": Answer("OnAdsResult", "success"); break;
                case "pay": Answer("OnPayResult", PayResult); break;
                case "exitGame": Answer("OnExit", ""); break;
            }
            return null;
        }

        static void Answer(string method, string value) => Engine.SendMessageLater(responseObject, method, value);
    }
}
