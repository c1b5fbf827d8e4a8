/*
 * Keeps a persistent toy list and turns a real-money purchase ID into a buy, sending it to the toy
 * itself or to its shelf UI entry, and skipping characters already bought.
 */
using UnityEngine;

public class ToyManager : MonoBehaviour
{
	public static ToyManager instance = null;
	public static bool androidUpdateStoreDataCalled;
	public Toy[] myToys;
	
	// Use this for initialization
	void Awake ()
	{
		DontDestroyOnLoad(this);
		instance = this;
		MenuManager.instance.SetEnabledToysCounter();
	}
	
	public void EnableRealMoneyToy (string toyID)
	{
		// Falls back to buying through the toy unless both UI managers exist and the shelf panel
		// is showing.
		bool isInLevelScreen = true;
		if (ToyUIManager.instance != null && MenuManager.instance != null) {
			if (MenuManager.instance.activePanel.name == "ShelfScreen")
				isInLevelScreen = false;
		}
		if (isInLevelScreen) {
			foreach (Toy toy in myToys) {
				if (toy.realMoneyID == toyID) {
					if (!AppControl.CharacterIsBuyed(toy.characterPrefab.name))
						toy.BuyToyForMoney();
					// Stops at the first matching ID, so any later duplicates are ignored.
					break;
				}
			}
		} else {
			foreach (ToyUI ui in ToyUIManager.instance.myUIs) {
				if (ui.toy.realMoneyID == toyID) {
					if (!AppControl.CharacterIsBuyed(ui.toy.characterPrefab.name))
						ui.BuyForMoney();
					break;
				}
			}
		}
	}
}
