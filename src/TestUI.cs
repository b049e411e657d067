/*
 * Two button handlers, each starting one of the in-app purchase manager's test purchases.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
#pragma warning disable 0649

public class TestUI : MonoBehaviour {

	public void test() {
		MyInAppPurchaseManager.s_IAP.BuyTest1 ();
	}

	public void test2() {
		MyInAppPurchaseManager.s_IAP.BuyTest2 ();
	}
}
