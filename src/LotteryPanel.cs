/*
 * Runs a three-box prize draw. CreateDataList fixes the prize to award as selectedData and mixes
 * it with other entries, and three LotteryBox objects at the left, middle and right anchors show
 * them. When a box is clicked it is given selectedData and that prize is granted. The leftover
 * prizes are then shuffled into the other boxes, and clicks are disabled on all of them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using static ValsaNor.CallBackUtil;
using ValsaNor;

public class LotteryPanel 
	: PopUpPanel
{
	public Transform lotteryBoxAnchorLeft;
	public Transform lotteryBoxAnchorMiddle;
	public Transform lotteryBoxAnchorRight;
	public Text tipTxt;
	public Button confirmBtn;
	public Text confirmTxt;

	public List<LotteryData> lotteryDatas;
	public List<LotteryBox> lotteryBoxes;
	/// <summary>
	/// The prize granted whichever box is clicked; CreateDataList sets it before any box is shown.
	/// </summary>
	LotteryData selectedData;

	public override void OnWillShow ()
	{
		CreateDataList ();
		lotteryBoxes = new List<LotteryBox> ();

		LotteryBox box = LotteryBox.Create (lotteryBoxAnchorLeft);
		lotteryBoxes.Add (box);
		box = LotteryBox.Create (lotteryBoxAnchorMiddle);
		lotteryBoxes.Add (box);
		box = LotteryBox.Create (lotteryBoxAnchorRight);
		lotteryBoxes.Add (box);

		// Indexes lotteryDatas by box, so CreateDataList must yield at least three entries, one
		// per anchor.
		for (int i = 0; i < lotteryBoxes.Count; ++i) {
			lotteryBoxes [i].Show (lotteryDatas [i]);
			lotteryBoxes [i].onClick = OnClickBox;
		}

		confirmTxt.text = Language.GetStr ("UI", "Bb_GetLab");
		confirmBtn.onClick.AddListener (OnClickConfirm);
		Debuger.LogWarning ("Selected " + selectedData.type + " " + selectedData.flowerId + " " + selectedData.dressId);
	}

	void CreateDataList()
	{
		var lotteryManager = ConfigHelper.GetManager<LotteryConfigManager> ();
		var selectedConfigData = lotteryManager.GetRamdon ();
		var configDatas = lotteryManager.GetOthers (selectedConfigData);

		selectedData = CreateData (selectedConfigData);
		lotteryDatas = new List<LotteryData> ();
		lotteryDatas.Add (selectedData);
		for (int i = 0; i < configDatas.Count; ++i) {
			// Random.Range with ints excludes its upper bound, so each insert lands before the
			// last element and selectedData stays at the end: [S] becomes [A, S], then [B, A, S]
			// or [A, B, S].
			int insertIndex = Random.Range (0, lotteryDatas.Count);
			lotteryDatas.Insert (insertIndex, CreateData (configDatas [i]));
		}
	}

	LotteryData CreateData(LotteryConfigData configData)
	{
		LotteryData data = new LotteryData ();

		// Coin amounts use the current Session.gardenLevel; a None entry falls to default and
		// comes back with type left at its first value, Price, and price null.
		switch (configData.lotteryType) {
		case LotteryConfigData.LotteryType.Coin:
			data.type = LotteryData.Type.Price;
			data.price = new Price (Price.PriceType.Coin, configData.GetCoin (Session.gardenLevel));
			break;
		case LotteryConfigData.LotteryType.Diamond:
			data.type = LotteryData.Type.Price;
			data.price = new Price (Price.PriceType.Diamond, configData.GetDiamond ());
			break;
		case LotteryConfigData.LotteryType.Flower:
			data.type = LotteryData.Type.Flower;
			data.flowerId = configData.GetFlower ();
			break;
		case LotteryConfigData.LotteryType.Clothes:
			data.type = LotteryData.Type.Dress;
			data.dressId = configData.GetClothes ();
			break;
		default:
			break;
		}

		return data;
	}

	public override void OnPanelClosed ()
	{
		base.OnPanelClosed ();

		foreach (LotteryBox box in lotteryBoxes) {
			box.Recycle ();
		}
		confirmBtn.onClick.RemoveListener (OnClickConfirm);
	}

	public static LotteryPanel Create()
	{
		return PopUpManager.AddPopUp<LotteryPanel> ("Prefab/UI/Main/LotteryPanel", MainCanvas.GetTop ());
	}

	public void OnClickBox(LotteryBox box)
	{
		// The clicked box always reveals the pre-chosen prize, so the pick only decides where it
		// appears.
		box.Show (selectedData);
		// 选中reward
		lotteryDatas.Remove (selectedData);
		// After removing the clicked box and selectedData, the loop pairs remaining boxes with
		// shuffled remaining prizes by index, so lotteryDatas must hold at least as many entries
		// as lotteryBoxes; with three of each, two and two remain.
		lotteryBoxes.Remove (box);
		// 重新排序
		lotteryDatas = lotteryDatas.Shuffle ();
		for (int i = 0; i < lotteryBoxes.Count; ++i) {
			lotteryBoxes [i].Show (lotteryDatas [i]);
		}

		// 显示奖励
		tipTxt.text = Language.GetStr("UI", "Bc_Lab1");

		if (box.lotteryData.type == LotteryData.Type.Price) {
			// The amount is printed with format "0", so 12.6 reads as 13, while the full double is
			// still granted below.
			tipTxt.text += " " + PriceUtil.GetName (box.lotteryData.price.priceType) + box.lotteryData.price.value.ToString ("0");

			if (box.lotteryData.price.priceType == Price.PriceType.Coin) {
				double addCoin = box.lotteryData.price.value;
				Session.myUserData.AddCoin (addCoin);
			} else if (box.lotteryData.price.priceType == Price.PriceType.Diamond) {
				Session.myUserData.diamond += box.lotteryData.price.value;
			}
		} else if (box.lotteryData.type == LotteryData.Type.Dress) {
			tipTxt.text += " " + DressUtil.GetName (box.lotteryData.dressId);
			ConfigHelper.GetManager<DressManager> ().UnlockDress (box.lotteryData.dressId);
		} else if (box.lotteryData.type == LotteryData.Type.Flower) {
			tipTxt.text += " " + FlowerUtil.GetName (box.lotteryData.flowerId);
			ConfigHelper.GetManager<FlowerManager> ().AddOwn (box.lotteryData.flowerId, 1);
		}

		// 有人翻了那么所有人没有奖励
		GetComponent<Animator>().Play("Finish", 0, 0f);
		box.PlayFlip ();
		SoundManager.PlayEffect ("CurrentClip", 1f);
		// Clearing onClick on the clicked box and every remaining box stops a second prize being
		// granted.
		box.onClick = null;
		foreach (LotteryBox b in lotteryBoxes) {
			b.onClick = null;
			if (b == box) {
				continue;
			}
			// The other boxes flip half a second after the clicked one, so the chosen prize is
			// seen first.
			DelayCall.Call (b.PlayFlip, 0.5f);
		}
	}

	public void OnClickConfirm()
	{
		Close ();
		SoundManager.PlayEffect ("CloseClip", 1f);
	}
}
