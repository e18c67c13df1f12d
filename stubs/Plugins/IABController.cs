// Stand-in for the in-app billing service: the store answers unpaid; only a test may mark a product paid.
using UnityEngine;

public static class IABController
{
	// Test-only switches: the product counts as paid.
	internal static bool levelsPaid;
	internal static bool advPaid;

	public static void buyLevels(GUI_window_levels window)
	{
		if (!levelsPaid)
		{
			Debug.Log("Billing: purchase of all levels not paid");
			return;
		}
		Debug.Log("Billing: all levels bought");
		PlayerPrefs.SetInt("all_levels", 0);
		GameDataManager.Instance.UnlockAllLevels();
		window.checkUnlockState();
	}

	public static void buyAdv(GUI_window_settings window)
	{
		if (!advPaid)
		{
			Debug.Log("Billing: purchase of ad removal not paid");
			return;
		}
		Debug.Log("Billing: ad removal bought");
		PlayerPrefs.SetInt("adv", 0);
		window.updateAdvState();
	}
}
