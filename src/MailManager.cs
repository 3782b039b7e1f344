/*
 * Fetches the player's mail list and shows the mails one at a time as reward alerts. Request
 * appends each received entry to a shared queue and then calls CheckMail. CheckMail takes the
 * first mail, shows it, and when the player presses OK grants its coins and diamonds, then calls
 * itself again 0.3 seconds later. The chain stops when the queue is empty. MailData builds one
 * queue entry from a JSON object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using ValsaNor;

public class MailManager
{
    static MailManager instance;
    List<MailData> list = new List<MailData>();

    public void Request() {
        // CheckMail runs even when the request fails, so any mails still queued are shown anyway.
        MailRequest.GetList().ResultEvent.AddListener((success, json) =>
        {
            if (success)
            {
                JsonData jsonData = json["l"];
                for (int i = 0; i < jsonData.Count; i++)
                    list.Add(new MailData(jsonData[i]));
            }
            CheckMail();
        });
    }

    void CheckMail() {
        if (list.Count == 0)
            return;

        var data = list[0];
        // The mail is removed before the alert is shown, so a later CheckMail call moves on to the
        // next mail.
        list.RemoveAt(0);
        var alert = AlertPanel.Show(data.title, AlertPanel.enumAlertPanelButton.OK, (evt) =>
        {
            // The rewards are granted only inside the OK callback, that is, when the player
            // dismisses this mail's alert.
            Session.myUserData.AddCoin(data.coin);
            Session.myUserData.diamond += data.diamond;
            DelayCall.Call(CheckMail, 0.3f);
        });
        alert.titleText.gameObject.SetActive(true);
        alert.titleText.text = Language.GetStr("UI", "Bd_Title");
        // Two icon slots are available. A mail with both coins and diamonds fills slot 1 with
        // coins and slot 2 with diamonds. A mail with only one kind puts it in slot 1. A mail with
        // neither shows no icons.
        if (data.coin > 0 && data.diamond > 0)
        {
            alert.iconLabel1.gameObject.SetActive(true);
            alert.iconLabel2.gameObject.SetActive(true);
            alert.contentIcon1.gameObject.SetActive(true);
            alert.contentIcon2.gameObject.SetActive(true);
            alert.iconLabel1.text = UnitUtil.RoundToString(data.coin, 1);
            alert.iconLabel2.text = UnitUtil.RoundToString(data.diamond, 1);
            alert.contentIcon1.sprite = PriceUtil.GetSprite(Price.PriceType.Coin);
            alert.contentIcon2.sprite = PriceUtil.GetSprite(Price.PriceType.Diamond);
            alert.contentIcon1.SetSizeDelta(0.5f);
            alert.contentIcon2.SetSizeDelta(0.5f);
        }
        else if (data.coin > 0)
        {
            alert.iconLabel1.gameObject.SetActive(true);
            alert.iconLabel1.text = UnitUtil.RoundToString(data.coin, 1);
            alert.contentIcon1.gameObject.SetActive(true);
            alert.contentIcon1.sprite = PriceUtil.GetSprite(Price.PriceType.Coin);
            alert.contentIcon1.SetSizeDelta(0.5f);
        }
        else if (data.diamond > 0)
        {
            alert.iconLabel1.gameObject.SetActive(true);
            alert.iconLabel1.text = UnitUtil.RoundToString(data.diamond, 1);
            alert.contentIcon1.gameObject.SetActive(true);
            alert.contentIcon1.sprite = PriceUtil.GetSprite(Price.PriceType.Diamond);
            alert.contentIcon1.SetSizeDelta(0.5f);
        }
    }

    /// <summary>
    /// Created lazily on first use; every caller shares this one instance and its queue.
    /// </summary>
    public static MailManager GetInstance()
    {
        if (instance == null)
            instance = new MailManager();
        return instance;
    }
}

public class MailData
{
    public string title;
    public int coin;
    public int diamond;
    public DateTime endTime;

    /// <summary>
    /// Reads the fields from one element of the "l" array in the mail list response.
    /// </summary>
    public MailData(JsonData json) {
        title = JsonUtil.ToString(json, "title");
        coin = JsonUtil.ToInt(json, "coin");
        diamond = JsonUtil.ToInt(json, "diamond");
        endTime = JsonUtil.ToDateTime(json, "end_time");
    }
}
