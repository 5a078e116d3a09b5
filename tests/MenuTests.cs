/*
 * Drives the real program through scripted input and checks the text of each `look` and the save
 * that the run leaves behind. Each test builds a ProgramRun, prepares a chapter-4 save, runs one
 * command string and splits the output with `looks`, so `seen[i]` is the i-th look in the script.
 * The daily test sets the private claim time by reflection and calls GameData directly. The
 * purchase test raises store events in-process and reads the save SoomlaManager wrote.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Soomla.Store;
using Xunit;
using static ProgramRun;

// The hub's menus, played from the program's start: collection, daily reward, store, options, credits, policies.
// Saves are prepared at chapter 4 (every menu open) in-process with the program's own SaveManager (which shares
// statics with the engine tests, hence the collection). Taps are at the centres of the rectangles `look` lists on the chapter-4 hub:
// Play (813,74); hub: collection (700,140), store (190,63), daily (837,127), settings (209,434).
[Collection("engine")]
public class MenuTests
{
	/// <summary>
	/// Waits for the title, taps Play, then gives the hub 3 s to settle; every hub script starts
	/// from here.
	/// </summary>
	const string Hub = "wait 2\ntap 813 74\nwait 3";
	const string Options = Hub + "\ntap 209 434\nwait 2";

	// Width in pixels of the first thing named pName in a look.
	static int width(string pLook, string pName)
	{
		// Multiline makes ^ match each line of the look, and only the first such line counts; a
		// line "058_icon [120,-8 64x64" yields 64.
		Match m = Regex.Match(pLook, "^" + Regex.Escape(pName) + " \\[-?\\d+,-?\\d+ (\\d+)x", RegexOptions.Multiline);
		// Fails with the element's name instead of letting int.Parse throw on an empty group.
		Assert.True(m.Success, pName + " not on screen");
		return int.Parse(m.Groups[1].Value);
	}

	[Fact]
	public void collectionZoomsAndFlipsAnUnlockedCardOffersTheStoreForAPackCardAndGoesBack()
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story4);
		// Seven looks in order: collection, zoomed card, flipped back, next page, hub, locked
		// card's box, store.
		string[] seen = looks(program.runWithoutException(Hub + "\ntap 700 140\nwait 6\nlook" +
			"\ntap 245 168\nwait 1\nlook" +						// an unlocked card: it zooms
			"\ntap 480 275\nwait 1\ndown 480 275\nmove 492 275\nmove 502 275\nup 502 275\nwait 1\nlook" +	// flip, rub its back
			"\ntap 100 300\nwait 1\ndown 800 280\nmove 700 280\nmove 600 280\nmove 500 280\nup 500 280\nwait 2\nlook" +	// shrink it, swipe on
			"\nkey escape\nwait 2\nlook" +						// Escape: back to the hub
			"\ntap 700 140\nwait 6\ntap 715 366\nwait 1\nlook" +	// a locked card of card pack 3
			"\ntap 574 92\nwait 4\nlook"));						// "Go to Store"
		Assert.Contains("\"35 of 94 collected\"", seen[0]);
		Assert.Contains("TikiIslandFont \"Make Angel\"", seen[0]);
		// Zooming must more than scale the icon by 1.4; a 64-pixel icon has to grow past 89.6
		// pixels.
		Assert.True(width(seen[1], "058_icon") > 1.4 * width(seen[0], "058_icon"));
		Assert.DoesNotContain("Rub the screen to play.", seen[1]);
		Assert.Contains("\"Rub the screen to play.\"", seen[2]);	// the fact on the card's back
		Assert.Contains("075_icon", seen[3]);
		// 075_icon is absent from the first page, so it showing in seen[3] proves the swipe turned
		// the page.
		Assert.DoesNotContain("075_icon", seen[0]);
		Assert.DoesNotContain("collected\"", seen[4]);
		Assert.Contains("MenuItems_Patrick", seen[4]);
		Assert.Contains("\"This card comes in a card pack from the store.\"", seen[5]);
		Assert.Contains("\"Go to Store\"", seen[5]);
		Assert.Contains("\"Card Pack 3\"", seen[6]);
		Assert.DoesNotContain("collected\"", seen[6]);
	}

	[Fact]
	public void dailyButtonRingsClaimGivesBronzeAndTheClaimTimeIsKeptOverARestart()
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story4);
		// Three looks: the hub with its daily button, the daily box, and the hub after the claim.
		string first = program.runWithoutException(Hub + "\nlook\ntap 837 127\nwait 2\nlook\ntap 472 92\nwait 2\nlook");
		string[] seen = looks(first);
		Assert.Contains("MenuItems_Daily", seen[0]);
		Assert.Contains("\"Daily Bonus\"", seen[1]);
		Assert.Contains("\"Yesterday: None. Tomorrow: Silver.\"", seen[1]);
		Assert.DoesNotContain("MenuItems_Daily", seen[2]);
		Assert.DoesNotContain("Daily Bonus", seen[2]);
		// load reads the save file written when the run ended.
		GameData saved = program.load().gameData;
		Assert.Equal(DailyState.Bronze, saved.dailyState);
		Assert.Equal(0.1f, saved.dailyBonus);

		string second = program.runWithoutException(Hub + "\nlook");
		// InvariantCulture keeps the decimal point readable in any locale; under 0.1 hours (6
		// minutes) shows the claim time came back from the save and was not reset.
		double hours = double.Parse(Regex.Match(second, "Daily hours: (\\S+)").Groups[1].Value, CultureInfo.InvariantCulture);
		Assert.InRange(hours, 0, 0.1);
		Assert.DoesNotContain("MenuItems_Daily", looks(second)[0]);
	}

	[Fact]
	public void dailyClaimIsAllowedAfter23AndAHalfHoursAndTheTierStepsUpToGoldAndResetsAfter47AndAHalf()
	{
		GameData daily = new ProgramRun().prepare(StoryState.Story4).gameData;
		// The claim time is private, so it is set by reflection; checkDaily then recomputes
		// whether a claim is allowed and which tier applies.
		FieldInfo lastClaim = typeof(GameData).GetField("_lastUsedDaily", BindingFlags.NonPublic | BindingFlags.Instance);
		Action<double> claimedHoursAgo = h => { lastClaim.SetValue(daily, DateTime.Now.AddHours(-h)); daily.checkDaily(); };

		// A claim a million hours ago is far past every window, so the tier starts from None and
		// the claim gives Bronze.
		claimedHoursAgo(1e6);
		Assert.True(daily.canUseDaily);
		daily.useDaily();
		Assert.Equal(DailyState.Bronze, daily.dailyState);
		Assert.Equal(0.1f, daily.dailyBonus);
		Assert.False(daily.canUseDaily);
		daily.session.setScore(100);
		// A score of 100 with the 0.1 bonus gives 100 × 0.1 = 10 bonus points.
		Assert.Equal(10, daily.session.scoreTotalDailyBonus);

		// 23.4 hours is refused and 23.6 allowed, so the threshold lies between them.
		claimedHoursAgo(23.4);
		Assert.False(daily.canUseDaily);
		claimedHoursAgo(23.6);
		Assert.True(daily.canUseDaily);
		Assert.Equal(DailyState.Bronze, daily.dailyState);
		daily.useDaily();
		Assert.Equal(DailyState.Silver, daily.dailyState);
		Assert.Equal(0.2f, daily.dailyBonus);
		// At 47.4 hours the streak still holds, so Silver steps up to Gold with a 0.3 bonus.
		claimedHoursAgo(47.4);
		daily.useDaily();
		Assert.Equal(DailyState.Gold, daily.dailyState);
		Assert.Equal(0.3f, daily.dailyBonus);
		// Gold is the top tier: a further claim leaves it at Gold.
		claimedHoursAgo(24);
		daily.useDaily();
		Assert.Equal(DailyState.Gold, daily.dailyState);

		// Past 47.6 hours checkDaily drops the tier to None before any claim, so the next claim
		// restarts at Bronze.
		claimedHoursAgo(47.6);
		Assert.Equal(DailyState.None, daily.dailyState);
		daily.useDaily();
		Assert.Equal(DailyState.Bronze, daily.dailyState);
	}

	[Fact]
	public void storeListsOnePackPerCardPackWithItsPriceAndABuyEndsCancelled()
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story4);
		// Three looks: the store, the store after the buy tap, and the hub after its back button.
		string output = program.runWithoutException(Hub + "\ntap 190 63\nwait 4\nlook\ntap 295 221\nwait 2\nlook\ntap 96 504\nwait 2\nlook");
		string[] seen = looks(output);
		for (int i = 1; i <= 3; i++)
		{
			// The market titles are logged, not drawn, so they are checked against the whole
			// output.
			Assert.Contains("mi.MarketTItle Card Pack " + i + " > $1.99", output);
			Assert.Contains("\"Card Pack " + i + "\"", seen[0]);
		}
		Assert.Equal(3, count(seen[0], "\"$1.99\""));
		// Only the first pack's buy is tapped; the purchase starts, then ends cancelled, and no
		// purchased event follows.
		Assert.Contains("[ScreenIAP](onItemPurchaseStarted) | com.example.minigame.cardpack1 = Card Pack 1", output);
		Assert.Contains("[ScreenIAP](onMarketPurchaseCancelled) | com.example.minigame.cardpack1 = Card Pack 1", output);
		Assert.DoesNotContain("onItemPurchased", output);
		Assert.Equal(3, count(seen[1], "\"$1.99\""));
		Assert.Contains("\"Card packs add new games to your collection.\"", seen[1]);
		Assert.DoesNotContain("Card Pack", seen[2]);
		Assert.Contains("MenuItems_IAP", seen[2]);
	}

	[Fact]
	public void anUnpaidPurchaseAndARestoreUnlockNothing()
	{
		ProgramRun program = new ProgramRun();
		int before = program.prepare(StoryState.Story4).cardDatabase.numberOfUnlockedGames;
		// Buys and cancels as in the store test, then goes back, opens the options and taps
		// Restore Purchases.
		string output = program.runWithoutException(Hub + "\ntap 190 63\nwait 4\ntap 295 221\nwait 2\ntap 96 504\nwait 2" +
			"\ntap 209 434\nwait 2\ntap 384 241\nwait 1\nlook\nquit");
		Assert.Contains("[soomla] restore transactions: nothing to restore", output);
		Assert.Contains("\"Restoring purchases...\"", looks(output)[0]);
		CardDatabase cards = program.load().cardDatabase;
		Assert.Equal(before, cards.numberOfUnlockedGames);
		// Neither the cancelled buy nor the empty restore may add a pack or its games.
		Assert.Empty(cards.getUnlockedCardPacks());
		Assert.Equal(0, cards.getGameInfo("DiveAway").unlocked);
	}

	/// <summary>
	/// Static so SoomlaManager is initialized only on this test's first run in the process.
	/// </summary>
	static bool _storeStarted;

	[Fact]
	public void aPurchaseEventUnlocksThePackCardsOnceThroughSoomlaManager()
	{
		ProgramRun program = new ProgramRun();
		int before = program.prepare(StoryState.Story4).cardDatabase.numberOfUnlockedGames;
		// The lambda runs in-process; its card database is what this test checks.
		CardDatabase cards = program.inSaveFolder(() =>
		{
			if (!_storeStarted) SoomlaManager.instance.initialize();
			_storeStarted = true;
			PurchasableVirtualItem pack2 = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(IAPItems.CARD_PACK_2_ID);
			StoreEvents.OnItemPurchased(pack2, "");
			StoreEvents.OnItemPurchased(pack2, "");	// reported twice: unlocked once
			return SaveManager.instance.load().cardDatabase;	// SoomlaManager saved it
		});
		// Pack 2 holds the four games listed below, so the count rises by exactly four, even with
		// the event reported twice.
		Assert.Equal(before + 4, cards.numberOfUnlockedGames);
		foreach (string game in new[] { "PullCovers", "RipOne", "StartAirplane", "StopThief" })
			Assert.Equal(1, cards.getGameInfo(game).unlocked);
		Assert.Equal(1, cards.getCardPack(2).unlocked);

		string[] seen = looks(program.runWithoutException(Hub + "\ntap 190 63\nwait 4\nlook\ntap 96 504\nwait 2\ntap 700 140\nwait 6\nlook"));
		// The bought pack now shows "Purchased" in place of its price; the other two still show
		// $1.99.
		Assert.Equal(1, count(seen[0], "\"Purchased\""));
		Assert.Equal(2, count(seen[0], "\"$1.99\""));
		Assert.Contains("\"" + (before + 4) + " of 94 collected\"", seen[1]);
	}

	[Fact]
	public void optionsTogglesMuteAndUnmuteAndARestartKeepsThem()
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story4);
		// Two taps turn on both the effects and the music mute, each showing one Off_IconRED.
		string[] seen = looks(program.runWithoutException(Options + "\nlook\ntap 420 336\nwait 0.5\ntap 549 333\nwait 0.5\nlook\nquit"));
		Assert.Equal(0, count(seen[0], "Off_IconRED"));
		Assert.Equal(2, count(seen[1], "Off_IconRED"));
		GameData saved = program.load().gameData;
		Assert.True(saved.isSfxMuted);
		Assert.True(saved.isMusicMuted);

		// The second run starts with both mutes loaded from the save; one tap clears the effects
		// mute alone.
		seen = looks(program.runWithoutException(Options + "\nlook\ntap 420 336\nwait 0.5\nlook\nquit"));
		Assert.Equal(2, count(seen[0], "Off_IconRED"));
		Assert.Equal(1, count(seen[1], "Off_IconRED"));
		saved = program.load().gameData;
		Assert.False(saved.isSfxMuted);
		Assert.True(saved.isMusicMuted);
	}

	[Fact]
	public void creditsScrollAndCloseOnATapOnEscapeAndThreeSecondsAfterTheEnd()
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story4);
		const string credits = "\ntap 381 190\nwait 1";
		// Looks at 1 s, 30 s and 33.5 s into the credits, then after closing them with a tap and
		// with Escape.
		string[] seen = looks(program.runWithoutException(Options + credits + "\nlook\nwait 29\nlook\nwait 3.5\nlook" +
			"\nkey escape\nwait 1\ntap 209 434\nwait 2" +	// the options box sways over time: open it afresh
			credits + "\ntap 480 280\nwait 1\nlook" + credits + "\nkey escape\nwait 1\nlook"));
		Assert.Contains("\"Name 1\"", seen[0]);
		Assert.DoesNotContain("Thanks for playing!", seen[0]);
		Assert.Contains("\"Thanks for playing!\"", seen[1]);
		Assert.DoesNotContain("\"Name 1\"", seen[1]);
		// seen[2] shows the close three seconds after the end, seen[3] the tap, seen[4] Escape.
		foreach (string closed in new[] { seen[2], seen[3], seen[4] })
		{
			Assert.DoesNotContain("\"Name", closed);
			Assert.DoesNotContain("Thanks for playing!", closed);
			Assert.Contains("\"Restore Purchases\"", closed);	// back on the options
		}
	}

	[Fact]
	public void policiesShowTheLocalPageFromTheTitleAndTheOptionsWithoutARemoteRefresh()
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story4);
		// A licence page already in the save folder must stay as written, so its own title shows
		// in the webview log.
		File.WriteAllText(Path.Combine(program.saveFolder, "eula_EN.htm"), "<html><head><title>Kept licence</title></head></html>");
		string output = program.runWithoutException("wait 2\ntap 110 41\nwait 1\ntap 481 326\nwait 1\nlook\ntap 96 504\nwait 1\nlook" +
			"\nkey escape\nwait 1\ntap 813 74\nwait 3\ntap 209 434\nwait 2\ntap 583 246\nwait 1\nkey escape\nwait 1\nlook");
		string[] seen = looks(output);
		string page = Path.Combine(program.saveFolder, "pp_EN.htm");
		// The privacy page is copied unchanged from StreamingAssets into the save folder before it
		// is shown.
		Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "StreamingAssets", "pp_EN.htm")), File.ReadAllText(page));
		Assert.Contains("[webview] file://" + page + " Privacy Policy", output);
		Assert.Contains("[webview] file://" + Path.Combine(program.saveFolder, "eula_EN.htm") + " Kept licence", output);
		Assert.DoesNotContain("Error loading URL", output);
		Assert.Contains("white [", seen[0]);	// the page's backdrop
		Assert.DoesNotContain("white [", seen[1]);
		Assert.Contains("\"Privacy Policy\"", seen[1]);	// the title's policy box again
		Assert.Contains("\"Licence Agreement\"", seen[2]);	// back on the options
	}

	[Fact]
	public void aFreshGameKeepsTheCollectionStoreAndDailyShut()
	{
		// No prepare: this is a first start with no save, left by Escape straight into the hub.
		string output = new ProgramRun().runWithoutException("wait 2\ntap 493 110\ntap 813 74\nwait 3\nkey escape\nwait 3\nlook\ntap 700 140\nwait 4\nlook");
		string[] seen = looks(output);
		Assert.Contains("MenuItems_Patrick", seen[0]);
		Assert.DoesNotContain("MenuItems_IAP", seen[0]);
		Assert.DoesNotContain("MenuItems_Daily", seen[0]);
		// No "STORY:" line means the run never reached the story.
		Assert.DoesNotContain("STORY:", output);
		Assert.DoesNotContain("collected\"", seen[1]);
	}
}
