/*
 * Tests the native-tools, purchase, ad and small utility layers through a fresh engine for each
 * test, reading results from popup answers, the captured log and object state. On Android and iOS
 * a popup waits until MNPopup.Answer picks a button, while on the PC platform callbacks run during
 * the show call. Purchase and restore tests follow the grey filter through each popup. The ad test
 * turns the ad network's static ready flag off and on. Pair and DrawDebugGrid are checked
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using DorreMex.Collision;
using DorreMex.Framework.NativeTools.Ads;
using DorreMex.Framework.PatternsAndStructures;
using Xunit;

public class NativeToolsTest
{
	// Popups print and wait for an answer on Android and iOS (each rates through its own store URL);
	// the PC manager answers yes/rated at once.
	[Theory]
	[InlineData(RuntimePlatform.Android, true, "ok yes no rated later never", "app")]
	[InlineData(RuntimePlatform.IPhonePlayer, true, "ok yes no rated later never", "itms-apps://itunes.apple.com/app/idapp")]
	[InlineData(RuntimePlatform.WindowsPlayer, false, "ok yes yes rated rated rated", "")]
	public void NativeTools_PopupsShareLoaderAndUrl_OnEachPlatform(RuntimePlatform platform, bool native, string expected, string rateUrl)
	{
		// ran records which callbacks fired and in what order. The expected string is compared
		// once all six popups are done.
		NativeToolsHelper tools = Fresh.Game(platform).m_NativeTools;
		List<string> ran = new List<string>();
		Action rated = () => ran.Add("rated"), later = () => ran.Add("later"), never = () => ran.Add("never");
		var steps = new List<(Action, string)> {
			(() => tools.ShowMessagePopup("Hello", "Body", "OK", () => ran.Add("ok")), "OK"),
			(() => tools.ShowDialogPopup("Quit?", "Sure?", "Yes", "No", () => ran.Add("yes"), () => ran.Add("no")), "Yes"),
			(() => tools.ShowDialogPopup("Quit?", "Sure?", "Yes", "No", () => ran.Add("yes"), () => ran.Add("no")), "No"),
			(() => tools.ShowRateAppPopup("Rate", "Like it?", "app", rated, later, never), "Rate"),
			(() => tools.ShowRateAppPopup("Rate", "Like it?", "app", rated, later, never), "Later"),
			(() => tools.ShowRateAppPopup("Rate", "Like it?", "app", rated, later, never), "No thanks"),
		};
		foreach ((Action show, string button) in steps) {
			int before = ran.Count;
			show();
			// On native platforms no callback runs until the answer, and Answer finds an open
			// popup. On PC the callback has already run, and Answer returns false because nothing
			// is open.
			Assert.Equal(native ? before : before + 1, ran.Count);
			Assert.Equal(native, MNPopup.Answer(button));
		}
		Assert.Equal(expected, string.Join(" ", ran));
		Assert.Equal(native, Fresh.Log.ToString().Contains("[Popup] Hello | Body | OK"));

		// Only native platforms print the share line, with the picture size, and show the loader.
		// Hiding clears the loader on every platform.
		tools.Share("Look", new Texture2D(4, 2));
		Assert.Equal(native, Fresh.Log.ToString().Contains("[Share] Look (4x2 picture)"));
		tools.ShowLoaderPopup("Wait", "Loading");
		Assert.Equal(native, MNP.PreloaderShown);
		tools.HideLoaderPopup();
		Assert.False(MNP.PreloaderShown);
		tools.OpenURL("http://example.org");
		// Collects every OpenURL target in order. On native platforms the earlier Rate answer
		// opened that platform's rate URL first. On PC nothing opened it, so rateUrl is empty and
		// Trim removes the leading space.
		Assert.Equal((rateUrl + " http://example.org").Trim(), string.Join(" ", Fresh.Log.ToString().Split('\n')
			.Where(l => l.StartsWith("[OpenURL] ")).Select(l => l.Substring(10))));
	}

	[Fact]
	public void PurchasePopups_OkRemovesAdsAndHideFilterWhereCoded()
	{
		GameScene scene = Fresh.Game();
		NativeToolsHelper tools = scene.m_NativeTools;
		GameObject filter = scene.m_UI.m_GrayFilter;

		scene.m_UI.ShowFilter();
		// Showing the purchase-complete popup hides the filter at once. For any product other than
		// removeads, OK leaves the ads in place.
		tools.ShowPurchaseOKPopup(Product("other"));
		Assert.False(filter.activeSelf);
		Assert.True(MNPopup.Answer("OK"));
		Assert.False(scene.m_Ads.AdsRemoved);

		tools.ShowPurchaseOKPopup(Product("removeads"));
		Assert.Contains("[Popup] Purchase Completed | Thank you for your support! | OK", Fresh.Log.ToString());
		// Ads are removed only when OK is answered on the removeads popup, not when it is shown.
		Assert.False(scene.m_Ads.AdsRemoved);
		Assert.True(MNPopup.Answer("OK"));
		Assert.True(scene.m_Ads.AdsRemoved);
		Assert.False(scene.m_Buttons["RemoveAds"].gameObject.activeSelf);

		scene.m_UI.ShowFilter();
		tools.ShowPurchaseNOKPopup();
		Assert.False(filter.activeSelf);
		Assert.Contains("[Popup] Purchase Failed |", Fresh.Log.ToString());

		scene.m_UI.ShowFilter();
		tools.ShowRestorePurchasesPopup(true);
		tools.ShowRestorePurchasesPopup(false);
		// Unlike the purchase popups, the two restore popups leave the filter visible.
		Assert.True(filter.activeSelf);
		Assert.Contains("[Popup] Restore suceeded | Your products have been successfully restored | OK", Fresh.Log.ToString());
		Assert.Contains("[Popup] Restore failed |", Fresh.Log.ToString());
	}

	[Theory]
	[InlineData(RuntimePlatform.IPhonePlayer, true, "We could not find purchases linked to this account.")]
	[InlineData(RuntimePlatform.Android, false, "The platform you are using is not supporting restore purchases.")]
	public void RestorePurchases_AppleRestoresElsewhereUnsupported(RuntimePlatform platform, bool apple, string message)
	{
		GameScene scene = Fresh.Game(platform);
		Assert.True(scene.Click("Options"));
		GameScene.Run(1f);
		Assert.True(scene.Click("RestorePurchases"));
		string log = Fresh.Log.ToString();
		// Only iOS sends a restore request. It then reports that no purchases were found, while
		// Android reports that restore is unsupported. Both end with the filter hidden.
		Assert.Equal(apple, log.Contains("[Purchase] restore"));
		Assert.Contains("[Popup] Restore purchases failed | " + message + " | OK", log);
		Assert.False(scene.m_UI.m_GrayFilter.activeSelf);
	}

	// With the ad network down: Refresh drops the ready ad, Show waits, Hide drops the wait;
	// Load with the network up loads without showing, and the loaded ad then shows with it down.
	[Theory]
	[InlineData(AdManager.AdType.Banner, "[Ad] banner shown")]
	[InlineData(AdManager.AdType.Interstitial, "[Ad] interstitial shown")]
	public void AdManager_LoadRefreshHide_ThroughIntOverloads(AdManager.AdType type, string shown)
	{
		AdManager ads = Fresh.Game().m_Ads;
		int ad = (int)type;
		// The log is cleared so the banner shown at startup does not count as a show from this
		// test.
		Fresh.Log.GetStringBuilder().Clear();
		// IsInited is static, so finally sets it back to true even if an assertion fails.
		// Otherwise later tests would see the network as down.
		try {
			GoogleMobileAd.IsInited = false;
			ads.RefreshAd(ad);
			ads.ShowAd(ad);
			ads.HideAd(ad);
			GoogleMobileAd.IsInited = true;
			ads.LoadAd(ad);
			Assert.DoesNotContain(shown, Fresh.Log.ToString());
			GoogleMobileAd.IsInited = false;
			ads.ShowAd(ad);
			Assert.Contains(shown, Fresh.Log.ToString());
		}
		finally {
			GoogleMobileAd.IsInited = true;
		}
	}

	[Fact]
	public void RegisterNoAdsElements_TurnedOffByRemoveAds()
	{
		AdManager ads = Fresh.Game().m_Ads;
		GameObject element = new GameObject("NoAdsBadge");
		ads.RegisterNoAdsElements(element);
		ads.RemoveAds();
		Assert.False(element.activeSelf);
		Assert.Contains("[Ad] banner hidden", Fresh.Log.ToString());
	}

	[Fact]
	public void Pair_ReverseReverseInPlaceToStringInstanciationString()
	{
		Pair<int> pair = new Pair<int>(1, 2);
		// Reverse returns a new reversed pair and leaves the original as it is. ReverseInPlace
		// changes the original.
		Pair<int> reversed = pair.Reverse();
		Assert.Equal("(2,1)", reversed.ToString());
		Assert.Equal("(1,2)", pair.ToString());
		pair.ReverseInPlace();
		Assert.Equal("(2,1)", pair.ToString());
		Assert.Equal("new Pair<System.Int32>(2,1)", pair.GetInstanciationString());
	}

	[Fact]
	public void DrawDebugGrid_LogsOneRowALineFromTheTop()
	{
		Fresh.Engine();
		DigitToGrid.DrawDebugGrid(DigitToGrid.GetGrid(7, 3, 5));
		// Each logged row ends in \n and the whole grid is written by a single line write, which
		// adds the final Environment.NewLine. The five rows of three characters match the 3 and 5
		// passed to GetGrid.
		Assert.Equal("XXX\n  X\n  X\n  X\n  X\n" + Environment.NewLine, Fresh.Log.ToString());
	}

	private static Product Product(string id)
	{
		return new Product(new ProductDefinition(id, ProductType.NonConsumable));
	}
}
