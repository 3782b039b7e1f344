/*
 * Short string keys that name fields in SFSObject messages, grouped into general keys, chest
 * record keys and room record keys. Keys are distinct only within one class: "i" is used by InfoID
 * and both ID fields, and "di" appears in both MessageLabel and MessageChestLabel. Every entry is
 * a public static field rather than a constant, so it can be reassigned at runtime.
 */
using UnityEngine;

/// <summary>
/// 通讯标志
/// </summary>
public class MessageLabel
{
    public static string Error = "e";

    public static string Data = "d";

    public static string Random = "r";

    public static string InfoID = "i";

    public static string Nickname = "n";

    public static string DataArray = "da";

    public static string CommandID = "c";

    public static string DateTime = "dt";

    public static string UserID = "ui";

    public static string RoomID = "ri";

    public static string ChestID = "ci";

    public static string TargetUserID = "tu";

    public static string RoomCost = "rc";

    public static string ChestValue = "cv";

    public static string RoomName = "rn";

    public static string DatabaseRoomID = "di";

    /// <summary>
    /// Unlike the short keys above, the Default entries are full words.
    /// </summary>
    public static string DefaultUser = "user";

    public static string DefaultResult = "success";

    public static string DefaultParams = "params";

    public static string DefaultCommand = "cmd";
}

public class MessageChestLabel
{
    /// <summary>
    /// Each label class also carries a TableName entry alongside its field keys.
    /// </summary>
    public static string TableName = "gd_chest";

    public static string ID = "i";

    public static string DatabaseRoomID = "di";

    public static string Owner = "o";

    public static string ActivatedTime = "a";

    public static string Value = "v";

    public static string Round = "r";

    public static string RemainRound = "rr";

    public static string RemainValue = "rv";

    public static string Type = "t";

    public static string Position = "p";
}

public class MessageRoomLabel
{
    public static string TableName = "gd_room";

    public static string ID = "i";

    public static string Owner = "o";

    public static string Name = "n";

    public static string StartTime = "s";

    public static string EndTime = "e";

    public static string Duration = "d";

    public static string MaxPlayer = "m";
}
