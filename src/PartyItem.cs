/*
 * Renders one row of the party room list and holds the data parsed from a server object for it.
 * Setting data fills the row: a system party gets a fixed name, a permanent duration and no id,
 * and a full room gets a greyed join button. The status reads running or closing by the remaining
 * time. Join clicks pass the row to the onClick callback. PartyItemData reads its fields from an
 * ISFSObject and works out the seconds left from the end time.
 */
using System;
using ValsaNor;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class PartyItem : ItemRenderer
{
    public Transform systemIcon;
    public Text idTxt;
    public Text nameTxt;
    public Text statusTxt;
    public Text timeTxt;
    public Text peopleTxt;
    public Button joinBtn;
    public Text joinTxt;
    public Action<PartyItem> onClick;

    public override object data
    {
        get { return base.data; }
        set
        {
            base.data = value;
            PartyItemData itemData = value as PartyItemData;
            // Values of any other type only update base.data and leave the row as it was.
            if (itemData != null)
            {
                if (itemData.isSystemParty)
                {
                    systemIcon.gameObject.SetActive(true);
                    idTxt.gameObject.SetActive(false);
                    nameTxt.text = Language.GetStr("UI", "Z_SystemRoomName");
                    timeTxt.text = (Language.GetStr("UI", "Z_Permanent"));
                }
                else
                {
                    systemIcon.gameObject.SetActive(false);
                    idTxt.gameObject.SetActive(true);
                    nameTxt.text = Language.GetStr("UI", "AA_DefaultName").Replace(Language.replaceLabel,
                        itemData.roomName);
                    // maxTime is in minutes; the hours shown are rounded up, so 150 shows 3.
                    timeTxt.text = Mathf.CeilToInt(itemData.maxTime / 60f) + Language.GetStr("UI", "AAa_Value");
                }

                if (itemData.isFull)
                {
                    peopleTxt.text = Language.GetStr("UI", "Z_Full");
                    joinBtn.interactable = false;
                    joinBtn.targetGraphic.material = ResourceManager.Get<Material>("Effect", "GrayImageMaterial");
                }
                else
                {
                    peopleTxt.text = Language.GetStr("UI", "Z_Available");
                    joinBtn.interactable = true;
                    joinBtn.targetGraphic.material = null;
                }

                // More than 60 seconds left reads as running, otherwise as closing. System parties
                // always read as running, since their remainTime is int.MaxValue.
                if (itemData.remainTime > 60)
                {
                    statusTxt.text = Language.GetStr("UI", "Z_Running");
                }
                else
                {
                    statusTxt.text = Language.GetStr("UI", "Z_Closing");
                }

                idTxt.text = itemData.roomId.ToString();
                joinTxt.text = Language.GetStr("UI", "Z_Join");
                // Removing before adding keeps a reused row from getting a second listener for the
                // same handler.
                joinBtn.onClick.RemoveListener(OnClickJoin);
                joinBtn.onClick.AddListener(OnClickJoin);
            }
        }
    }

    void OnClickJoin()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }
}

public class PartyItemData
{
    public bool isSystemParty;
    public bool isFull;
    public int roomId;
    public string roomName;
    public long playerId;
    public int remainTime;
    public int maxTime;
    public int maxPeople;

    public PartyItemData(ISFSObject obj)
    {
        roomName = obj.GetUtfString("n");
        playerId = obj.GetLong("o");
        maxPeople = obj.GetInt("m");
        // An owner id of zero or less marks a system party.
        isSystemParty = playerId <= 0;
        roomId = obj.GetInt("i");
        maxTime = obj.GetInt("d");
        if (isSystemParty)
        {
            remainTime = int.MaxValue;
        }
        else
        {
            DateTime endTime = ParseDateTime(obj.GetLong("e"));
            // This is negative once the end time has passed; the cast drops the fractional
            // seconds.
            remainTime = (int) (endTime - DateTime.Now).TotalSeconds;
        }
    }

    /// <summary>
    /// The ticks are multiplied by 10000, so the input counts milliseconds. They are added to a
    /// base moved 8 hours ahead, and 3,600,000 gives one hour after that base.
    /// </summary>
    public static DateTime ParseDateTime(long serverTicks)
    {
        DateTime epoch = DateTime.Parse("01/01/1970");
        epoch = epoch.AddHours(8);
        return epoch.AddTicks(serverTicks * 10000);
    }
}
