/*
 * Tutorial panel where the player picks one of the default avatars from a row of tabs. Show builds
 * one DBAvatar per default avatar under the matching avatarAnchor and starts on tab 1. A tab
 * change sets a target x, and FixedUpdate eases the container toward it while the selected avatar
 * grows. Pressing confirm sets isConfirm, after which each FixedUpdate flies the selected avatar
 * toward the garden's player anchor and fades the panel, then hands that avatar's data to the
 * callback and closes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ValsaNor;
using UnityEngine.Events;

public class TutoChooseCharactersPanel : TutoPanel
{
    /// <summary>
    /// Set in Show to the panel being shown.
    /// </summary>
    public static TutoChooseCharactersPanel instance;
    public Transform[] avatarAnchor;
    public Button confirm;
    public Button alreadyRigistered;
    public NavTab navTab;
    public RectTransform panel;
    public RectTransform mask;
    public RectTransform container;
    public Text confirmTxt;
    public Text alreadyRigisteredTxt;

    private List<DBAvatar> dBAvatars = new List<DBAvatar>();
    /// <summary>
    /// Target position for the container; only x changes with the tab, and y stays 55.
    /// </summary>
    private Vector2 targetPos = new Vector2(0, 55);
    /// <summary>
    /// Once true, every FixedUpdate runs the fly-out step in Confirm.
    /// </summary>
    bool isConfirm;
    System.Action<AvatarData> callBack;




    public static TutoChooseCharactersPanel Create(System.Action<AvatarData> callBack)
    {
        TutoChooseCharactersPanel tutoChooseCharactersPanel = PopUpManager.AddPopUp<TutoChooseCharactersPanel>("Prefab/UI/Tuto/TutoChooseCharactersPanel", null);
        tutoChooseCharactersPanel.callBack = callBack;
        return tutoChooseCharactersPanel;
    }

    public override void Show()
    {
        instance = this;
        base.Show();
        InitDefalutAvatar();
        navTab.navTabIndex = 1;
        navTab.NavTabChanged.AddListener(this.OnTabChanged);
        confirm.onClick.AddListener(OnConfirmButtonClick);
        alreadyRigistered.onClick.AddListener(OnClickAlreadyRigistered);
    }

    void OnDestroy()
    {
        confirm.onClick.RemoveAllListeners();
        navTab.NavTabChanged.RemoveAllListeners();
        alreadyRigistered.onClick.RemoveAllListeners();
        for (int i = 0; i < navTab.tabBtns.Length; i++)
        {
            navTab.tabBtns[i].GetComponent<Button>().onClick.RemoveAllListeners();

        }
    }

    void OnTabChanged(int index)
    {
        // The mapping is mirrored: tab 0 takes button 2's x, tab 1 takes button 1's, and any other
        // tab takes button 0's. For example, with buttons at x -200, 0 and 200, tab 0 sets the
        // target x to 200.
        if (index == 0)
        {
            targetPos.x = navTab.tabBtns[2].GetComponent<RectTransform>().anchoredPosition.x;
        }
        else if (index == 1)
        {
            targetPos.x = navTab.tabBtns[1].GetComponent<RectTransform>().anchoredPosition.x;
        }
        else
        {
            targetPos.x = navTab.tabBtns[0].GetComponent<RectTransform>().anchoredPosition.x;
        }
    }

    private void FixedUpdate()
    {
        // Each fixed step closes GameTime.deltaTime * 10 of the remaining gap, about 0.2 at a 0.02
        // s step, which gives an ease-out. The selected avatar eases toward scale 1.4 and the
        // others toward 1.
        container.anchoredPosition = Vector2.Lerp(container.anchoredPosition, targetPos, GameTime.deltaTime * 10);
        for (int i = 0; i < avatarAnchor.Length; i++)
        {
            Vector3 scale = Vector3.one;
            if (i == navTab.navTabIndex)
            {
                scale = Vector3.one * 1.4f;
            }
            avatarAnchor[i].transform.localScale = Vector3.Lerp(avatarAnchor[i].transform.localScale, scale, GameTime.deltaTime * 10);
        }
        // Called on every step; it does nothing until confirm is pressed.
        Confirm(navTab.navTabIndex);
    }

    void InitDefalutAvatar()
    {
        Debug.LogError(avatarAnchor.Length);
        // avatarAnchor needs at least as many entries as there are default avatars. Entry i of
        // dBAvatars matches tab i, and Confirm relies on that.
        for (int i = 0; i < ValsaNor.ConfigHelper.GetManager<DressManager>().GetDefaultAvatarCount(); i++)
        {
            AvatarData data = ValsaNor.ConfigHelper.GetManager<DressManager>().GetDefaultAvatar(i);
            DBAvatar dbAvatar = DBAvatarUtil.Create(data, true, avatarAnchor[i]);
            dBAvatars.Add(dbAvatar);
            dbAvatar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -30);
        }
    }

    void OnConfirmButtonClick()
    {
        isConfirm = true;
        // Moves the selected tab button's first child, if it has one, under this panel before the
        // fly-out begins.
        if (navTab.tabBtns[navTab.navTabIndex].transform.childCount != 0)
        {
            navTab.tabBtns[navTab.navTabIndex].transform.GetChild(0).SetParent(transform);
        }
        SoundManager.PlayEffect("BtnClip", 1f);

    }



    void Confirm(int index)
    {
        if (isConfirm)
        {
            Vector3 pos = dBAvatars[index].GetComponent<RectTransform>().position;
            Vector3 targetPos = Garden.instance.playerAnchor.position;
            // Aims 1.35 world units above the player anchor.
            targetPos.y += 1.35f;

            dBAvatars[index].GetComponent<RectTransform>().position = Vector3.Lerp(pos, targetPos, GameTime.deltaTime * 10);
            dBAvatars[index].transform.localScale = Vector3.Lerp(dBAvatars[index].transform.localScale, Vector3.one, GameTime.deltaTime * 10);
            // Alpha drops by deltaTime * 10 per step, for example 0.2 at a 0.02 s step, so the
            // panel and mask fade over about five steps.
            panel.GetComponent<CanvasGroup>().alpha -= GameTime.deltaTime * 10;
            mask.GetComponent<CanvasGroup>().alpha -= GameTime.deltaTime * 10;
            // The distance is measured before this step's move. The callback gets the default
            // avatar at the selected index.
            if (Vector3.Distance(pos, targetPos) < 0.01f)
            {
                callBack(ValsaNor.ConfigHelper.GetManager<DressManager>().GetDefaultAvatar(index));
                Close();
            }
        }
    }

    void OnClickAlreadyRigistered()
    {
        // YES opens ChangeIDPanel and NO opens BindPanel. The labels are set on the returned alert
        // after Show, to read "ID" and the localized mobile text.
        AlertPanel alert = AlertPanel.Show(Language.GetStr("UI", "N_AccountOption"), 7, (AlertCloseEvent evt) =>
        {
            if (evt.detail == AlertPanel.YES)
            {
                ChangeIDPanel.Create();
            }
            else if (evt.detail == AlertPanel.NO)
            {
                BindPanel.Create();
            }
        });
        alert.yesLabel = "ID";
        alert.noLabel = Language.GetStr("UI", "L_Mobile");
        SoundManager.PlayEffect("BtnClip", 1f);

    }
}
