/*
 * Popup for binding a mobile number through an SMS code. If the user already has a number, Awake
 * shows it masked and read-only, hides the code and confirm controls and sets the bound title.
 * Otherwise SendCode requests a code and starts a 45-second cooldown that OnTick counts down on
 * the send button. Confirm then commits the entered code for the number captured in SendCode.
 */
using ValsaNor;
using UnityEngine;
using UnityEngine.UI;

public class BindPanel : PopUpPanel
{
    public Text mobileLabel;
    public Text codeLabel;
    public Text sendCodeLabel;
    public Text confirmLabel;

    public InputField mobileInput;

    public InputField codeInput;
    public GameObject codeLayout;
    public Button sendCodeBtn;
    public GameObject confirmBtnObj;

    private string phoneNo;

    private float lastGetCodeTime;
    private const float INTERVAL = 45.0f;

    private void Awake()
    {
        mobileLabel.text = Language.GetStr("UI", "L_Mobile");
        codeLabel.text = Language.GetStr("UI", "L_Code");
        sendCodeLabel.text = Language.GetStr("UI", "L_SendCode");
        confirmLabel.text = Language.GetStr("Common", "Confirm");

        string mobile = Session.myUserData.mobile;
        if (!StringUtil.Empty(mobile))
        {
            mobileInput.interactable = false;
            // Keeps the first three and last four characters, e.g. "12345678901" becomes
            // "123****8901".
            mobileInput.text = mobile.Substring(0, 3) + "****" + mobile.Substring(mobile.Length - 4, 4);
            codeLayout.SetActive(false);
            sendCodeBtn.gameObject.SetActive(false);
            confirmBtnObj.gameObject.SetActive(false);

            titleTxt.text = Language.GetStr("UI", "L_Bound");
        }
        else
        {
            titleTxt.text = Language.GetStr("UI", "L_Bind");
        }


        // Registers OnTick with the Timer, tied to this panel's game object.
        Timer.Add(this.gameObject, OnTick, 1);
    }

    public void SendCode()
    {
        this.phoneNo = this.mobileInput.text;
        if (StringUtil.Empty(this.phoneNo))
        {
            SoundManager.PlayEffect("ErrorClip");
            return;
        }

        SMSManager.GetInstance().GetCode(mobileInput.text, "86");
        // This request time drives OnTick; while it is still 0 no countdown is shown.
        this.lastGetCodeTime = GameTime.time;
        sendCodeBtn.interactable = false;

        SoundManager.PlayEffect("BtnClip");
    }

    public void OnTick()
    {
        // Zero means no code has been requested from this panel yet.
        if (lastGetCodeTime > 0)
        {
            float t = GameTime.time - lastGetCodeTime;
            if (t < INTERVAL)
            {
                // Shows the whole seconds left, rounded up: 12.3 s elapsed gives 45 - 12.3 = 32.7,
                // shown as "33".
                this.sendCodeLabel.text = Mathf.CeilToInt(INTERVAL - t) + "";
            }
            else
            {
                sendCodeLabel.text = Language.GetStr("UI", "L_SendCode");

                sendCodeBtn.interactable = true;
            }
        }
    }

    public void Confirm()
    {
        if (StringUtil.Empty(this.codeInput.text))
        {
            SoundManager.PlayEffect("ErrorClip");
            return;
        }

        // Sends the number the code was requested for, even if the input box was edited since.
        SMSManager.GetInstance().CommitCode(this.phoneNo, "86", codeInput.text);

        this.Close();
    }

    /// <summary>
    /// Plays the close sound on every close path, including the one after Confirm.
    /// </summary>
    public override void Close()
    {
        SoundManager.PlayEffect("CloseClip");
        base.Close();
    }

    public static BindPanel Create()
    {
        return PopUpManager.AddPopUp<BindPanel>("Prefab/UI/Setting/BindPanel", null);
    }
}
