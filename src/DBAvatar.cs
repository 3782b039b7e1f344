/*
 * Renders an outfit on a DragonBones armature by swapping the sprite shown in each named slot, and
 * drives the idle, jump, walk and run animations and timed facial expressions. Outfits flow
 * through three SetClothes overloads: body part plus armature name resolves a DressData with
 * fallbacks, body part plus sprite index picks the slots, and slot type plus sprite name loads the
 * sprite and replaces the display. FixedUpdate restores the eyes and mouth from the stored
 * avatarData after ShowEmoji ends, and bounds grows with each sprite displayed until
 * DisplayAsDress resets it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DBAvatar : MonoBehaviour
{
    public const string DB_NAME = "stand_ske";
    public const string DEFAULT_ARMATURE = "Armature";

    public enum SlotType
    {
        Headwear,
        Eyes,
        Mouth,
        Head,
        HeadBack,
        ShoulderLeft,
        SleeveLeft,
        ShoulderRight,
        SleeveRight,
        Coat,
        Skirt,
        SkirtBack,
        ShoeLeft,
        ShoeRight,
        Wing,
    }

    public enum State
    {
        Idle,
        Jump,
        Walk,
        Run
    }

    public enum Emoji
    {
        Surprised, // 惊讶
        Shame, // 汗颜
        Depressed, // 郁闷
        Aggrieved, // 委屈
        Lech, // 色咪咪
        Expect, // 期待
        Happy, // 开心
        Cry,// 哭
    }

    static Dictionary<SlotType, SlotData> _slotDict;
    /// <summary>
    /// Built lazily on first access; each entry pairs the slot name looked up with GetSlot with the
    /// display name handed to ReplaceSlotDisplay2. SetClothes(SlotType, string) needs an entry for
    /// every SlotType it is given.
    /// </summary>
    static Dictionary<SlotType, SlotData> slotDict
    {
        get
        {
            if (_slotDict == null)
            {
                _slotDict = new Dictionary<SlotType, SlotData>();
                _slotDict.Add(SlotType.Headwear, new SlotData("头饰品", "头饰品1"));
                _slotDict.Add(SlotType.Eyes, new SlotData("眼睛", "眼睛1"));
                _slotDict.Add(SlotType.Mouth, new SlotData("嘴巴", "嘴巴1"));
                _slotDict.Add(SlotType.Head, new SlotData("脑壳", "脑壳1"));
                _slotDict.Add(SlotType.HeadBack, new SlotData("脑壳后", "脑壳1"));
                _slotDict.Add(SlotType.ShoulderLeft, new SlotData("上衣1袖子左", "上衣1袖子左"));
                _slotDict.Add(SlotType.SleeveLeft, new SlotData("长袖9左", "长袖9左"));
                _slotDict.Add(SlotType.ShoulderRight, new SlotData("上衣1袖子右", "上衣1袖子右"));
                _slotDict.Add(SlotType.SleeveRight, new SlotData("长袖9右", "长袖9右"));
                _slotDict.Add(SlotType.Coat, new SlotData("上衣", "上衣1"));
                _slotDict.Add(SlotType.Skirt, new SlotData("裙子", "裙子1"));
                _slotDict.Add(SlotType.SkirtBack, new SlotData("裙子后", "裙子1"));
                _slotDict.Add(SlotType.ShoeLeft, new SlotData("鞋子左", "鞋子15-2_1"));
                _slotDict.Add(SlotType.ShoeRight, new SlotData("鞋子右", "鞋子15-1_2"));
                _slotDict.Add(SlotType.Wing, new SlotData("翅膀", "上衣1"));

            }
            return _slotDict;
        }
    }

    static Dictionary<Emoji, string> _emojiDict;
    /// <summary>
    /// Maps each Emoji to the sprite name ShowEmoji puts in the eyes slot.
    /// </summary>
    static Dictionary<Emoji, string> emojiDict
    {
        get
        {
            if (_emojiDict == null)
            {
                _emojiDict = new Dictionary<Emoji, string>();
                _emojiDict.Add(Emoji.Surprised, "惊讶");
                _emojiDict.Add(Emoji.Shame, "汗颜");
                _emojiDict.Add(Emoji.Depressed, "郁闷");
                _emojiDict.Add(Emoji.Aggrieved, "委屈");
                _emojiDict.Add(Emoji.Lech, "色咪咪");
                _emojiDict.Add(Emoji.Expect, "期待");
                _emojiDict.Add(Emoji.Happy, "开心");
                _emojiDict.Add(Emoji.Cry, "哭");
            }
            return _emojiDict;
        }
    }

    /// <summary>
    /// Seconds the avatar must stay Idle before FixedUpdate triggers an automatic jump; replaced by
    /// a random value after each jump.
    /// </summary>
    float jumpInterval = 10;
    DragonBones.UnityArmatureComponent bones;
    private AvatarData avatarData;
    bool isUI;

    /// <summary>
    /// Pixel extent of every sprite displayed so far, measured from each sprite's pivot; it only
    /// grows, so DisplayAsDress sets it to Rect.zero before showing a single dress.
    /// </summary>
    public Rect bounds;
    public bool autoJump = false;

    float lastStateChangedTime;

    State _state;
    /// <summary>
    /// A negative start time means no expression is showing; ShowEmoji sets it and FixedUpdate
    /// clears it once emojiDuration has passed.
    /// </summary>
    float emojiStartTime = -1;
    float emojiDuration;

    void Awake()
    {
        bones = GetComponentInChildren<DragonBones.UnityArmatureComponent>();
        // The listener lets the jump animation hand control back to Idle when it completes a loop.
        bones.AddDBEventListener(DragonBones.EventObject.LOOP_COMPLETE, OnAnimationEventHandler);
        // On a fresh component avatarData is still null, so this returns at once; Create applies
        // the outfit after instantiation.
        SetClothes(avatarData);
    }

    public void SetClothes(AvatarData avatarData)
    {
        if (avatarData == null)
            return;
        // The armature is reset before any slot is replaced, because SetSlotDisplay passes
        // bones.armatureName to the factory.
        bones.armatureName = DEFAULT_ARMATURE;
        this.avatarData = avatarData;
        SetClothes(DressData.BodyPart.Headwear, avatarData.headwear);
        SetClothes(DressData.BodyPart.Eyes, avatarData.eyes);
        SetClothes(DressData.BodyPart.Mouth, avatarData.mouth);
        SetClothes(DressData.BodyPart.Head, avatarData.head);
        SetClothes(DressData.BodyPart.Coat, avatarData.coat);
        SetClothes(DressData.BodyPart.Skirt, avatarData.skirt);
        SetClothes(DressData.BodyPart.Shoe, avatarData.shoe);
        SetClothes(DressData.BodyPart.Wings, avatarData.wing);
    }

    public void SetClothes(DressData.BodyPart bodyPart, string armature)
    {
        // An armature name with no config entry falls back to a per-part placeholder; eyes and
        // mouth fall back to ordinary dresses instead.
        var dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature(armature);
        if (dressData == null)
        {
            if (bodyPart == DressData.BodyPart.Head)
            {
                dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature("脑壳-缺失");
            }
            else if (bodyPart == DressData.BodyPart.Skirt)
            {
                dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature("裙子-缺失");
            }
            else if (bodyPart == DressData.BodyPart.Shoe)
            {
                dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature("鞋子-缺失");
            }
            else if (bodyPart == DressData.BodyPart.Headwear)
            {
                dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature("头饰-缺失");
            }
            else if (bodyPart == DressData.BodyPart.Coat)
            {
                dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature("上衣-缺失");
            }
            else if (bodyPart == DressData.BodyPart.Wings)
            {
                dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature("翅膀-缺失");
            }
            else if (bodyPart == DressData.BodyPart.Eyes)
            {
                dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature("眼睛1");
            }
            else if (bodyPart == DressData.BodyPart.Mouth)
            {
                dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDataByArmature("嘴巴1");
            }
        }
        if (dressData == null)
        {
            // With no data even after the fallback, the part's main slot is shown empty through
            // index 0, which also clears that part's secondary slots.
            SetClothes(bodyPart, null, 0);
            return;
        }
        // Sprite k goes to the k-th slot of the dress's own bodyPart, which may differ from the
        // bodyPart argument. Extra parts run afterwards, so sleeves set there are not wiped by the
        // Coat index 0 step that clears them.
        for (int k = 0; k < dressData.sprites.Length; k += 1)
        {
            SetClothes(dressData.bodyPart, dressData.sprites[k], k);
        }
        for (int k = 0; k < dressData.extraBodyParts.Length; k += 1)
        {
            // extraBodyParts and extraSprites are read in parallel, so extra part k shows extra
            // sprite k.
            SetClothes(dressData.extraBodyParts[k], dressData.extraSprites[k], 0);
        }
    }

    /// <summary>
    /// Index 0 sets the part's main slot and clears its secondary slots, so it must come before
    /// higher indices. For example, a skirt with sprites [a, b] first shows a in Skirt with
    /// SkirtBack empty, then b in SkirtBack; a skirt with only [a] leaves SkirtBack empty. Body
    /// parts without a case here, and indices past those handled, change nothing.
    /// </summary>
    public void SetClothes(DressData.BodyPart bodyPart, string piece, int index)
    {
        switch (bodyPart)
        {
            case DressData.BodyPart.Head:
                if (index == 0)
                {
                    SetClothes(SlotType.Head, piece);
                    SetClothes(SlotType.HeadBack, null);
                }
                else if (index == 1)
                {
                    SetClothes(SlotType.HeadBack, piece);
                }
                break;
            case DressData.BodyPart.Skirt:
                if (index == 0)
                {
                    SetClothes(SlotType.Skirt, piece);
                    SetClothes(SlotType.SkirtBack, null);
                }
                else if (index == 1)
                {
                    SetClothes(SlotType.SkirtBack, piece);
                }
                break;
            case DressData.BodyPart.Shoe:
                // A single shoe sprite fills both feet; a second sprite then replaces only the
                // right one.
                if (index == 0)
                {
                    SetClothes(SlotType.ShoeLeft, piece);
                    SetClothes(SlotType.ShoeRight, piece);
                }
                else if (index == 1)
                {
                    SetClothes(SlotType.ShoeRight, piece);
                }
                break;
            case DressData.BodyPart.Headwear:
                SetClothes(SlotType.Headwear, piece);
                break;
            case DressData.BodyPart.Coat:
                if (index == 0)
                {
                    SetClothes(SlotType.Coat, piece);
                    SetClothes(SlotType.ShoulderRight, null);
                    SetClothes(SlotType.ShoulderLeft, null);
                    SetClothes(SlotType.SleeveLeft, null);
                    SetClothes(SlotType.SleeveRight, null);
                }
                else if (index == 1)
                {
                    SetClothes(SlotType.ShoulderRight, piece);
                }
                else if (index == 2)
                {
                    SetClothes(SlotType.ShoulderLeft, piece);
                }
                break;
            case DressData.BodyPart.Wings:
                SetClothes(SlotType.Wing, piece);
                break;
            case DressData.BodyPart.SleeveLeft:
                SetClothes(SlotType.SleeveLeft, piece);
                break;
            case DressData.BodyPart.SleeveRight:
                SetClothes(SlotType.SleeveRight, piece);
                break;
            case DressData.BodyPart.Eyes:
                SetClothes(SlotType.Eyes, piece);
                break;
            case DressData.BodyPart.Mouth:
                SetClothes(SlotType.Mouth, piece);
                break;
        }
    }


    public void SetClothes(SlotType slotType, string piece)
    {
        SlotData data;
        slotDict.TryGetValue(slotType, out data);
        // data.name is the armature's slot name; a slot missing from the current armature is
        // logged and skipped.
        var slot = bones.armature.GetSlot(data.name);
        if (slot == null)
        {
            Debuger.LogError("Can't find slot " + data);
            return;
        }

        // An empty piece shows the sprite named Empty, which is how slots are cleared.
        if (ValsaNor.StringUtil.Empty(piece))
        {
            piece = "Empty";
        }
        string path = "Sprite/Clothes/" + piece;
        // Only the path is lower-cased; the sprite name passed alongside keeps its case.
        path = path.ToLowerInvariant();
        // The slot display and bounds change only when this callback runs.
        SpriteCache.GetSprite(
            path,
            piece,
            sprite => { SetSlotDisplay(sprite, slot, data, piece); }
        );
    }
    void SetSlotDisplay(Sprite sprite, DragonBones.Slot slot, SlotData slotData, string piece)
    {
        if (sprite == null)
        {
            Debuger.LogError("Can't find piece " + piece);
            return;
        }
        // The DragonBones pivot is a fraction of the texture size with y measured from the top,
        // while the Unity pivot is in pixels from the bottom. For a 100 by 200 texture with pivot
        // (50, 40) this gives (0.5, 0.8).
        DragonBones.Point pivot = new DragonBones.Point();
        pivot.x = sprite.pivot.x / sprite.texture.width;
        pivot.y = 1 - sprite.pivot.y / sprite.texture.height;

        // Same example: bounds widens to at least x from -50 to 50 and y from -40 to 160 around
        // the pivot.
        bounds.xMin = Mathf.Min(bounds.xMin, -sprite.pivot.x);
        bounds.xMax = Mathf.Max(bounds.xMax, sprite.texture.width - sprite.pivot.x);
        bounds.yMin = Mathf.Min(bounds.yMin, -sprite.pivot.y);
        bounds.yMax = Mathf.Max(bounds.yMax, sprite.texture.height - sprite.pivot.y);
        // isUI must already be set when this runs, which is why Create and CreateDress assign it
        // before setting clothes.
        DragonBones.UnityFactory.factory.ReplaceSlotDisplay2(DB_NAME, bones.armatureName, slotData.name, slotData.display, slot, sprite.texture, pivot, null, isUI);
    }



    public State state
    {
        get { return _state; }
        set
        {
            _state = value;
            lastStateChangedTime = ValsaNor.GameTime.time;
            switch (_state)
            {
                case State.Idle:
                    bones.animation.Play("newAnimation");
                    break;
                case State.Jump:
                    // Jump is the only animation given a play count; the handler below returns to
                    // Idle at its first loop completion.
                    bones.animation.Play("newAnimation1", 2);
                    break;
                case State.Walk:
                    bones.animation.Play("newAnimation2");
                    break;
                case State.Run:
                    bones.animation.Play("newAnimation3");
                    break;
            }
        }
    }

    public bool faceRight
    {
        get
        {
            var scale = bones.transform.localScale;
            // Facing right is stored as a mirrored x scale of -1; any other scale reads as facing
            // left.
            return scale.x.Equals(-1);
        }

        set
        {
            bones.transform.localScale = new Vector3(value ? -1 : 1, 1, 1);
        }
    }
    void OnAnimationEventHandler(string type, DragonBones.EventObject evt)
    {
        if (evt.animationState.name.Equals("newAnimation1"))
        {
            switch (type)
            {
                case DragonBones.EventObject.LOOP_COMPLETE:
                    state = State.Idle;
                    break;
            }
        }
    }

    void FixedUpdate()
    {
        // Example: with jumpInterval 10, an avatar idle since time 5 jumps at time 15 or later,
        // then waits a fresh 10 to 13 seconds counted from its return to Idle.
        if (autoJump && _state == State.Idle && ValsaNor.GameTime.time - lastStateChangedTime >= jumpInterval)
        {
            jumpInterval = 10 + Random.Range(0f, 3f);
            state = State.Jump;
        }

        if (emojiStartTime >= 0 && ValsaNor.GameTime.time - emojiStartTime >= emojiDuration)
        {
            // Cleared first so the restore happens once per expression.
            emojiStartTime = -1;
            SetClothes(SlotType.Mouth, avatarData.mouth);
            SetClothes(SlotType.Eyes, avatarData.eyes);
        }
    }

    public void ShowEmoji(Emoji emoji, float duration = 2)
    {
        // Only an Emoji with a dictionary entry is shown; calling again while one is showing
        // restarts the timer with the new duration. The mouth slot is emptied so the expression
        // sprite in the eyes slot stands alone.
        string armature = string.Empty;
        if (emojiDict.TryGetValue(emoji, out armature))
        {
            emojiStartTime = ValsaNor.GameTime.time;
            emojiDuration = duration;
            SetClothes(SlotType.Mouth, null);
            SetClothes(SlotType.Eyes, armature);
        }
    }

    public void DisplayAsDress(DressData dressData)
    {
        // Resetting bounds here makes it cover only the sprites of this one dress.
        this.bounds = Rect.zero;
        SetClothes(dressData.bodyPart, dressData.armatureName);
    }

    public void Remove()
    {
        GameObjectPool.Recycle(this);
    }

    public static DBAvatar Create(AvatarData data, bool isUI = false)
    {
        var assetName = isUI ? "Prefab/Avatar/AvatarUI" : "Prefab/Avatar/Avatar";
        var dbAvatar = GameObjectPool.Instantiate<DBAvatar>(assetName);
        dbAvatar.isUI = isUI;
        dbAvatar.autoJump = false;
        dbAvatar.SetClothes(data);
        return dbAvatar;
    }

    public static DBAvatar CreateDress(string id, bool isUI = false)
    {
        var assetName = isUI ? "Prefab/Avatar/AvatarUI" : "Prefab/Avatar/Avatar";
        var dressData = ValsaNor.ConfigHelper.GetManager<DressManager>().GetData<DressData>(id);
        if (dressData == null)
        {
            return null;
        }

        // The prefab name gets the dress type appended, e.g. a Coat dress in UI mode loads
        // Prefab/Avatar/AvatarUI_Coat.
        assetName = assetName + "_" + dressData.dressType.ToString();
        var dbAvatar = GameObjectPool.Instantiate<DBAvatar>(assetName);
        dbAvatar.isUI = isUI;
        dbAvatar.autoJump = false;
        dbAvatar.DisplayAsDress(dressData);
        return dbAvatar;
    }
}

/// <summary>
/// Pairs a DragonBones slot name with the display name used when replacing that slot's content;
/// ToString feeds the missing-slot log.
/// </summary>
struct SlotData
{
    public string name;
    public string display;

    public SlotData(string name, string display)
    {
        this.name = name;
        this.display = display;
    }

    public override string ToString()
    {
        return string.Format("name: {0}, display: {1}", name, display);
    }
}
