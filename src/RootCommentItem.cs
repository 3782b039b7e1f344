/*
 * List item for a root comment with message, add-friend and visit buttons. Awake looks up its
 * child widgets by "$"-prefixed names, Initialize sets the labels, creates the visit button once
 * and wires the clicks, and each click passes this item to the matching Action field that the
 * owner sets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RootCommentItem : ItemRenderer
{
    public Text nicknameTxt;
    public Text contentTxt;
    public Text messageTxt;
    public Text addFriendTxt;

    public Button messageBtn;
    public Button addFriendBtn;
    public Image newMessageFlag;
    public Transform visitBtnAnchor;
    public VisitButton visitBtn;

    public Action<RootCommentItem> onClickMessage;
    public Action<RootCommentItem> onClickAddFriend;
    public Action<RootCommentItem> onClickVisit;

    #region ItemRenderer

    /// <summary>
    /// Assigns every widget from a runtime lookup, replacing any inspector references; visitBtn is
    /// left out because Initialize creates it.
    /// </summary>
    public virtual void Awake()
    {
        this.nicknameTxt = DynamicObjFinder.Find<Text>(this, "$NicknameTxt");
        this.contentTxt = DynamicObjFinder.Find<Text>(this, "$ContentTxt");
        this.messageTxt = DynamicObjFinder.Find<Text>(this, "$MessageTxt");
        this.addFriendTxt = DynamicObjFinder.Find<Text>(this, "$AddFriendTxt");
        this.messageBtn = DynamicObjFinder.Find<Button>(this, "$MessageBtn");
        this.addFriendBtn = DynamicObjFinder.Find<Button>(this, "$AddFriendBtn");
        this.newMessageFlag = DynamicObjFinder.Find<Image>(this, "$NewMessageFlag");
        this.visitBtnAnchor = DynamicObjFinder.Find(this, "$VisitBtnAnchor");
    }

    protected virtual void Initialize()
    {
        // The visit button is created under the anchor on the first call and reused on later ones.
        if(visitBtn==null){
            visitBtn = VisitButton.Create(visitBtnAnchor);
        }

        messageTxt.text = ValsaNor.Language.GetStr("UI", "AH_PanelTitle");
        addFriendTxt.text = ValsaNor.Language.GetStr("UI", "AF_AddFriendTitle");

        visitBtn.Show(Color.black);
        // Removing before adding keeps each handler registered once when Initialize runs again on
        // a reused item.
        messageBtn.onClick.RemoveListener(OnClickMessage);
        addFriendBtn.onClick.RemoveListener(OnClickAddFriend);
        visitBtn.button.onClick.RemoveListener(OnClickVisit);

        messageBtn.onClick.AddListener(OnClickMessage);
        addFriendBtn.onClick.AddListener(OnClickAddFriend);
        visitBtn.button.onClick.AddListener(OnClickVisit);
    }

    #endregion

    /// <summary>
    /// Instantiates the shared "RootCommentItem" prefab and returns its component as T.
    /// </summary>
    public static T Create<T>(Transform parent) where T : RootCommentItem
    {
        return ResourceManager.Instantiate<T>("Prefab/UI/Public", "RootCommentItem", parent);
    }

    /// <summary>
    /// Invokes the delegate directly, so the owner must assign onClickMessage before the button can
    /// be clicked.
    /// </summary>
    private void OnClickMessage()
    {
        onClickMessage(this);
    }

    private void OnClickAddFriend()
    {
        onClickAddFriend(this);
    }

    private void OnClickVisit()
    {
        onClickVisit(this);
    }
}
