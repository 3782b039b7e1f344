/*
 * Builds clickable party chests in the scene from server data. PartyChestData is filled from an
 * SFS object and carries the type, counts and position. The static Create(PartyChestData) drops a
 * non-system chest that was already opened locally or has no rounds left, then picks a subclass by
 * chestType; that subclass's Initialize copies the data and sets the icon. Create<T> instantiates
 * the shared prefab, adds T, finds the Icon and CountDownAnchor children and parents the object
 * under the background's system chest anchor. So the prefab needs both children, and
 * PartyBackground.instance must exist before any chest is made.
 */
using UnityEngine;
using ValsaNor;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Sfs2X.Entities.Data;

public class PartyChest : PopUpPanel,IPointerClickHandler
{
    public enum Type { System, Lucky, Number, Color, }
    public SpriteRenderer icon;
    public Transform countDownAnchor;
    /// <summary>
    /// Stays 0 until a subclass Initialize copies data.chestId into it.
    /// </summary>
    public long chestId = 0;
    public PartyChestData data;

    /// <summary>
    /// Does nothing here; the Lucky, Color and Number chests override it to decide what a click
    /// does.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        
    }

    public virtual void Save()
    {
        // Restarts the "Save" state on layer 0 from normalized time 0, so a repeated call replays
        // it from the start. Needs an Animator on the same object.
        GetComponent<Animator>().Play("Save", 0, 0f);
    }

    #region 单例函数 new

    public static T Create<T>() where T : PartyChest
    {
        var chestObject = ResourceManager.Instantiate("Prefab/Party", "PartyChest", GameContainer.GetContainer());

        // The chest script is added at runtime, so the type argument alone decides which
        // subclass's click behaviour the shared prefab gets.
        var chest = chestObject.AddComponent<T>();
        chest.icon = chest.transform.Find("Icon").GetComponent<SpriteRenderer>();
        chest.countDownAnchor = chest.transform.Find("CountDownAnchor");
        // SetParent keeps the world position here. Create(PartyChestData) then sets the position
        // from the data.
        chest.transform.SetParent(PartyBackground.instance.systemChestAnchor);
        return chest;
    }


    public static PartyChest Create(PartyChestData data)
    {
        // System chests skip both checks below, so they are built even when remainRound is 0 or
        // their id is recorded as opened.
        if(data.chestType!= Type.System)
        {
            if (PartyChestAwardManager.GetInstance().IsChestOpened(data.chestId))
            {
                return null;
            }
            // Only a count of exactly 0 stops creation here.
            if (data.remainRound == 0)
            {
                return null;
            }
        }

        PartyChest chest = null;
        switch (data.chestType)
        {
            case Type.System:
                // Initialize returns the same instance typed as the subclass, so the call chains
                // straight into the base-typed variable.
                chest = Create<PartySystemChest>().Initialize(data);
                break;
            case Type.Lucky:
                chest = Create<PartyLuckyChest>().Initialize(data);
                break;
            case Type.Number:
                chest = Create<PartyNumberChest>().Initialize(data);
                break;
            case Type.Color:
                chest = Create<PartyColorChest>().Initialize(data);
                break;
        }
        if (chest != null)
        {
            // A type outside the enum leaves chest null, so no object is created and the position is
            // not set.
            chest.transform.position = data.position;
        }
        return chest;
    }

    #endregion
}

/// <summary>
/// 储存箱子相关的数据，方便传递。
/// </summary>
public class PartyChestData
{
    public long chestId = 0;                                                //箱子的ID，全服唯一。客户端通过这个ID与服务器通信。
    public int value = 0;                                                   //箱子的信息，如金钱红包中金钱数
    public int round = 0;                                                   //箱子允许玩家领取的轮次，大于这个轮次的玩家不能领取箱子。
    public int remainValue = 0;                                             //箱子剩余的信息，如红包剩多少钱还没领
    public int remainRound = 0;                                             //箱子允许玩家领取次数。
    public int dbRoomId = 0;
    public long owner = 0;                                                  //箱子的创建者
    public System.DateTime activeTime;                                      //箱子解锁时间
    public PartyChest.Type chestType;                                       //箱子类型
    public Vector3 position;                                                //箱子的位置。
    public string info;                                                     //箱子的附带信息。可能无，可能为数字，可能为字母。根据不同类型来定。

    /// <summary>
    /// Reads every field by its MessageChestLabel key. activeTime is converted from a long by
    /// PartyItemData.ParseDateTime, the type from an int code by GetEnumByCode, and position from a
    /// string by Player.ParseVector3.
    /// </summary>
    public PartyChestData(ISFSObject data)
    {
        chestId = data.GetLong(MessageChestLabel.ID);
        value = data.GetInt(MessageChestLabel.Value);
        round = data.GetInt(MessageChestLabel.Round);
        remainValue = data.GetInt(MessageChestLabel.RemainValue);
        remainRound = data.GetInt(MessageChestLabel.RemainRound);
        dbRoomId = data.GetInt(MessageChestLabel.DatabaseRoomID);
        owner = data.GetLong(MessageChestLabel.Owner);
        activeTime = PartyItemData.ParseDateTime(data.GetLong(MessageChestLabel.ActivatedTime));
        chestType = data.GetInt(MessageChestLabel.Type).GetEnumByCode<PartyChest.Type>();
        position = Player.ParseVector3(data.GetUtfString(MessageChestLabel.Position));

        // info is set only for Color, as a random flower id picked on this client at construction,
        // and for Number, as value in decimal text (value 25 gives "25"). Other types leave it
        // null.
        switch (chestType)
        {
            case PartyChest.Type.Color:
                info = ConfigHelper.GetManager<FlowerManager>().GetRandomData().id;
                break;
            case PartyChest.Type.Number:
                info = value.ToString();
                break;
        }
    }

    public bool IsSystem()
    {
        return chestType == PartyChest.Type.System;
    }
}
