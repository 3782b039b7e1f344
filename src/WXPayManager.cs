/*
 * Starts a native Android payment and reports the outcome through a callback. One persistent
 * GameObject is created on first use and kept across scene loads. Its name is passed to the
 * plugin, which sends the result string back to OnPayResult. Only the most recent callback is
 * kept.
 */
using static ValsaNor.CallBackUtil;
using UnityEngine;

public class WXPayManager: MonoBehaviour {
	private BoolCallBack callBack;
	private static WXPayManager instance;
	private void Awake() {
		DontDestroyOnLoad(gameObject);
	}
	public static void Pay(string pid,string packName , BoolCallBack callBack) {
		WXPayManager obj = GetInstance();
		obj.callBack = callBack;
		AndroidJavaObject jo = new AndroidJavaObject("com.valsanor.unity.UnityTool");
		jo.Call("setResponseGameObject",new object[]{obj.name});
		jo.Call("payWX",new object[]{pid,"YOUR_WECHAT_APP_ID"});
	}
    public void OnPayResult(string result)
    {
		if(callBack != null) {
			// Only the exact string "success" counts as a successful payment.
			callBack(result.Equals("success"));
		}
    }
	public static WXPayManager GetInstance() {
		if(instance == null) {
			instance = new GameObject("WXPayManagerGo").AddComponent<WXPayManager>();
		}
		return instance;
	}
}
