/*
 * One day tile in the sign-in grid. Show stores the data and sets the icon by reward kind: a
 * currency with amount text, a flower sprite sized once it loads, or the lottery icon. The tick is
 * hidden here, and SignInPanel turns it on for claimed days.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
using System;

public class SignInItem : PopUpPanel {
	public Image icon;
	public Transform tick;
	public Text indexTxt;
	public Text numberTxt;

	public SignInData signInData;

	/// <summary>
	/// The data is stored before base.Show, so it is already set when the base display runs.
	/// </summary>
	public void Show(SignInData signInData) {
		this.signInData = signInData;
		base.Show ();
		tick.gameObject.SetActive (false);
		if (signInData.type == SignInData.Type.Price) {
			numberTxt.gameObject.SetActive (true);
			PriceUtil.Display (signInData.price, numberTxt, icon);
			icon.SetSizeDelta (0.5f);
			icon.transform.SetLocalPositionY (5);
		} else if (signInData.type == SignInData.Type.Flower) {
			numberTxt.gameObject.SetActive (false);
			FlowerData flowerData = ConfigHelper.GetManager<FlowerManager> ().GetData (signInData.flowerId);
			// The size is applied in the callback, after the sprite arrives, using the flowerData
			// captured above.
			FlowerUtil.GetSprite (icon, signInData.flowerId, () => {
				icon.SetSizeDelta (flowerData.manageSize * 0.7f);
			});
			// The position is set right away, without waiting for the sprite.
			icon.transform.SetLocalPositionY (-2.5f);
		} else if (signInData.type == SignInData.Type.Lottery) {
			numberTxt.gameObject.SetActive (false);
			icon.sprite = ResourceManager.Get<Sprite> ("Sprite/Icon", "Lottery");
			icon.SetSizeDelta (0.35f);
			icon.transform.SetLocalPositionY (0);
		}
	}

	#region static function

	public static SignInItem Create(Transform parent) {
		return ResourceManager.Instantiate<SignInItem> ("Prefab/UI/Main", "SignInItem", parent);
	}

	#endregion
}
