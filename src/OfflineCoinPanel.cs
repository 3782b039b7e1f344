/*
 * A pop-up on the top layer that shows an offline-earned amount. Create adds the panel through
 * PopUpManager and then fills in the amount and the optional notice. Confirm only plays a sound
 * and closes, and nothing is credited in this class.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
public class OfflineCoinPanel : PopUpPanel {
	public Text descriptionTxt;
    public RectTransform priceLayout;
	public Image priceIcon;
	public Text priceTxt;
	public Button confirmBtn;
	public Text confirmTxt;

	#region inherit function

	public override void OnWillShow() {
		base.OnWillShow ();
		titleTxt.text = Language.GetStr ("UI", "Ba_Lab");
		confirmTxt.text = Language.GetStr ("Common", "Confirm");
		// This listener is removed again in OnPanelClosed.
		confirmBtn.onClick.AddListener (OnClickConfirm);
	}

	private void SetPrice(Price price, bool reachMax) {
        priceIcon.sprite = PriceUtil.GetSprite(price.priceType);
        priceTxt.text = UnitUtil.RoundToString(price.value, 1);
        // When reachMax is true an extra notice is shown; otherwise the description is cleared.
        descriptionTxt.text = reachMax ? Language.GetStr ("UI", "Ba_Lab2") : string.Empty;
	}

	public override void OnPanelClosed()
	{
		base.OnPanelClosed ();
		confirmBtn.onClick.RemoveListener (OnClickConfirm);
	}

	#endregion

	#region static function

	public static OfflineCoinPanel Create(Price price, bool reachMax)
	{
        // SetPrice runs after AddPopUp returns, so the amount is set on an already created panel.
        OfflineCoinPanel panel = PopUpManager.AddPopUp<OfflineCoinPanel>("Prefab/UI/Main/OfflineCoinPanel", MainCanvas.GetTop());
		panel.SetPrice (price, reachMax);
		return panel;
	}

	#endregion

	#region button callback

	public void OnClickConfirm() {
        SoundManager.PlayEffect("CurrentClip");
		Close ();
	}

	#endregion
}
