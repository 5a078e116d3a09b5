using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Xunit;
using static ProgramRun;

// Pause, resume and quit a run; focus and interruptions; the native receiver's addresses; the saved game.
public class PauseSaveTests
{
	// First start: the notice's OK, Play, skip the cutscene, the hub's lever, then into the first game.
	static readonly string[] TO_HUB = { "wait 3", "tap 485 111", "wait 1", "tap 813 74", "wait 3", "tap 879 497", "wait 4" };
	static readonly string[] TO_ROUND = TO_HUB.Concat(new[] { "tap 495 317", "wait 9" }).ToArray();
	const string PAUSE = "tap 887 489", RESUME = "tap 206 507", END_GAME = "tap 484 195";

	static string[] cmds(string[] pStart, params string[] pMore) { return pStart.Concat(pMore).ToArray(); }

	// Width of the round's timer bar in a look's text.
	static int timer(string pLook)
	{
		Match m = Regex.Match(pLook, @"^\w+_Inside \[-?\d+,-?\d+ (\d+)x", RegexOptions.Multiline);
		Assert.True(m.Success, "no timer bar in:\n" + pLook);
		return int.Parse(m.Groups[1].Value);
	}

	static void writeSave(ProgramRun pRun, SaveData pData)
	{
		using (FileStream file = File.Create(Path.Combine(pRun.saveFolder, "saveInfo.dat")))
			new BinaryFormatter().Serialize(file, pData);
	}

	// How many games were loaded (the interstitial before each game) while commands pFrom up to pTo (not included) ran.
	static int gamesLoaded(string pOutput, string[] pCommands, int pFrom, int pTo)
	{
		string[] byCommand = Regex.Split(pOutput, "^> ", RegexOptions.Multiline);	// [0] is the start, [i + 1] command i
		Assert.Equal(pCommands.Length + 1, byCommand.Length);
		return Regex.Matches(string.Concat(byCommand.Skip(pFrom + 1).Take(pTo - pFrom)), "Loading game").Count;
	}

	[Fact]
	public void pauseButtonOrEscapeStopsTheRoundAndResumeGoesOnWhereItStopped()
	{
		string[] c = cmds(TO_ROUND, "look", PAUSE, "wait 1", "look", "wait 15", "look", "key escape", "wait 1", "look",
			"wait 25", "key escape", "wait 1", "look", RESUME, "wait 2", "look");
		int pause = TO_ROUND.Length + 1, resume = pause + 5, escape = resume + 4;
		string output = new ProgramRun().runWithoutException(c);
		string[] l = looks(output);

		Assert.DoesNotContain("\"Paused\"", l[0]);
		Assert.Contains("\"Paused\"", l[1]);
		Assert.Contains("\"Paused\"", l[2]);
		Assert.Equal(timer(l[1]), timer(l[2]));		// time stands while the menu is up
		Assert.Equal(0, gamesLoaded(output, c, pause, resume));
		Assert.DoesNotContain("\"Paused\"", l[3]);	// Escape resumes and the round goes on
		Assert.True(gamesLoaded(output, c, resume, escape) > 0);
		Assert.Contains("\"Paused\"", l[4]);		// Escape pauses too
		Assert.DoesNotContain("\"Paused\"", l[5]);	// and the menu's back button resumes
	}

	[Fact]
	public void endButtonLeavesTheRunToItsGameover()
	{
		string output = new ProgramRun().runWithoutException(cmds(TO_ROUND, "key escape", "wait 1", END_GAME, "wait 7", "look"));
		string[] l = looks(output);

		Assert.Contains("missionAbandoned UserAction", output);
		Assert.DoesNotContain("\"Paused\"", l[0]);
		Assert.DoesNotContain("pause [", l[0]);
		Assert.Contains("\"Replay\"", l[0]);
		Assert.Contains("\"Menu\"", l[0]);
	}

	[Fact]
	public void focusLossOrInterruptPausesWithTheMenuDuringPlayAndFocusBackRaisesTheDailyCheck()
	{
		string[] c = cmds(TO_HUB, "focus off", "wait 1", "focus on", "wait 1", "tap 495 317", "wait 9",
			"look", "focus off", "wait 1", "look", "focus on", "wait 10", "look", "key escape", "wait 25",
			"pause on", "wait 1", "look", "pause off", "wait 10", "look", "tap 480 20", "wait 2", "look");
		int focusOff = TO_HUB.Length + 7, resume = focusOff + 6, interrupt = resume + 2, tap = interrupt + 6;
		string output = new ProgramRun().runWithoutException(c);
		string[] l = looks(output);

		// Back in the hub the daily button checks the daily reward again.
		Assert.Matches(@"^> focus on\nOnApplicationFocus: True\nDaily hours: ", output.Substring(output.IndexOf("> focus on")));

		Assert.DoesNotContain("\"Paused\"", l[0]);
		Assert.Contains("\"Paused\"", l[1]);		// focus lost during play: the menu opens
		Assert.Contains("\"Paused\"", l[2]);		// focus back leaves the menu's pause
		Assert.Equal(timer(l[1]), timer(l[2]));
		Assert.Equal(0, gamesLoaded(output, c, focusOff, resume));
		Assert.True(gamesLoaded(output, c, resume, interrupt) > 0);
		Assert.Contains("\"Paused\"", l[3]);		// interrupted: the menu opens
		Assert.Contains("\"Paused\"", l[4]);		// and stays when the interruption ends
		Assert.Equal(0, gamesLoaded(output, c, interrupt, tap));
		Assert.DoesNotContain("\"Paused\"", l[5]);	// a tap beside the menu resumes
	}

	[Fact]
	public void focusBackOrInterruptEndDoesNotClearAPauseMenuPause()
	{
		string[] c = cmds(TO_ROUND, PAUSE, "wait 1", "look", "focus off", "focus on", "wait 5", "look",
			"pause on", "pause off", "wait 5", "look", "tap 480 20", "wait 25");
		int pause = TO_ROUND.Length, resume = pause + 11;
		string output = new ProgramRun().runWithoutException(c);
		string[] l = looks(output);

		Assert.Equal(timer(l[0]), timer(l[1]));
		Assert.Equal(timer(l[0]), timer(l[2]));
		Assert.Contains("\"Paused\"", l[2]);
		Assert.Equal(0, gamesLoaded(output, c, pause, resume));
		Assert.True(gamesLoaded(output, c, resume, c.Length) > 0);
	}

	[Fact]
	public void routeChangeDuringARoundPausesWithTheMenuUntilResumed()
	{
		string[] l = looks(new ProgramRun().runWithoutException(cmds(TO_ROUND, "native onRouteChangeNotification", "wait 1", "look",
			"wait 10", "look", RESUME, "wait 2", "look")));

		Assert.Contains("\"Paused\"", l[0]);		// headphones out during play: the menu opens
		Assert.Equal(timer(l[0]), timer(l[1]));
		Assert.DoesNotContain("\"Paused\"", l[2]);
	}

	[Fact]
	public void routeChangeInTheHubPausesOnlyUntilTheOptionsClose()
	{
		string[] l = looks(new ProgramRun().runWithoutException(cmds(TO_HUB, "native onRouteChangeNotification", "wait 1", "key escape", "wait 2",
			"tap 495 317", "wait 7.3", "look", "wait 1", "look")));

		Assert.True(timer(l[0]) > timer(l[1]));		// the lever's run deals rounds that play
	}

	[Fact]
	public void openedAddressesLeadToTheStoreOrTheTitle()
	{
		string output = new ProgramRun().runWithoutException(cmds(TO_HUB, "open exampleapp://iap", "wait 3", "look", "tap 96 504", "wait 3", "look",
			"open exampleapp://title", "wait 3", "look", "open exampleapp://elsewhere", "wait 1", "look"));
		string[] l = looks(output);

		Assert.Contains("[WMNativeReceiver](onOpenURL) exampleapp://iap", output);
		Assert.Contains("\"Card Pack 1\"", l[0]);
		Assert.DoesNotContain("\"Card Pack 1\"", l[1]);
		Assert.Contains("MenuItems_Leaderboard", l[1]);
		Assert.Contains("\"Play\"", l[2]);
		Assert.DoesNotContain("MenuItems_Leaderboard", l[2]);
		Assert.Contains("\"Play\"", l[3]);		// any other address is ignored
		Assert.DoesNotContain("\"Card Pack 1\"", l[3]);
	}

	[Fact]
	public void anAddressOpenedDuringARoundEndsTheRoundAndANewOneStarts()
	{
		string output = new ProgramRun().runWithoutException(cmds(TO_ROUND, "focus off", "pause on", "open exampleapp://title", "pause off", "focus on",
			"wait 10", "look", "tap 813 74", "wait 4", "tap 495 317", "wait 9", "look"));
		string[] l = looks(output);
		string onTitle = output.Substring(output.IndexOf("> open"), output.IndexOf("> tap 813 74", output.IndexOf("> open")) - output.IndexOf("> open"));

		Assert.Contains("\"Play\"", l[0]);
		Assert.DoesNotContain("pause [", l[0]);
		Assert.DoesNotMatch(@"(?m)^(\d{3}_(?!icon)|Minigame)", l[0]);	// nothing of the round's game is left on the title
		Assert.DoesNotContain("Loading game", onTitle);	// and the round does not go on behind it
		Assert.Contains("pause [", l[1]);
	}

	[Fact]
	public void theSavedGameIsKeptAcrossRestartsAndQuittingSaves()
	{
		ProgramRun program = new ProgramRun();
		// Leaving the title sets the story going; only quitting saves that.
		string first = program.runWithoutException(cmds(TO_HUB, "quit"));
		Assert.Contains("Save: Save file not found.", first);
		Assert.Equal(StoryState.Story1, program.load().storyData.storyState);

		string second = program.runWithoutException("wait 3", "look", "tap 813 74", "wait 4", "look", "tap 495 317", "wait 9", PAUSE, "wait 1",
			"tap 391 301", "wait 1", "tap 576 302", "wait 1", "look");
		string[] l = looks(second);
		Assert.Contains("Save: Loaded Save.", second);
		Assert.DoesNotContain("This game offers optional in-app purchases.", l[0]);
		Assert.DoesNotContain("\"Skip\"", l[1]);		// no cutscene again: straight to the hub
		Assert.Contains("MenuItems_Leaderboard", l[1]);
		Assert.Equal(2, Regex.Matches(l[2], "^Off_IconRED", RegexOptions.Multiline).Count);

		string third = program.runWithoutException(cmds(new[] { "wait 3", "tap 813 74", "wait 4", "tap 495 317", "wait 9" }, PAUSE, "wait 1", "look"));
		Assert.Equal(2, Regex.Matches(looks(third)[0], "^Off_IconRED", RegexOptions.Multiline).Count);
		SaveData save = program.load();
		Assert.True(save.gameData.isSfxMuted && save.gameData.isMusicMuted);
	}

	// Built only by a load that lets a save file name any type it holds.
	[Serializable]
	public class Planted
	{
		public static bool built;
		[OnDeserialized] void _onBuilt(StreamingContext pContext) { built = true; }
	}

	[Fact]
	public void aSaveFileHoldingAnotherTypeIsRefusedBeforeItIsBuilt()
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story1);
		using (FileStream file = File.Create(Path.Combine(program.saveFolder, "versionInfo.dat")))
			new BinaryFormatter().Serialize(file, new Planted());
		Assert.Throws<SerializationException>(() => program.inSaveFolder(() => SaveManager.instance.load()));
		Assert.False(Planted.built);
	}

	[Fact]
	public void firstStartImportsTheDataFilesAndLaterStartsLoadTheSaveAsItWas()
	{
		ProgramRun program = new ProgramRun();
		program.run(cmds(TO_ROUND, "quit"));
		SaveData save = program.load();
		int games = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Data/games.xml")).Split("<key ").Length - 1;
		Assert.Equal(games, save.cardDatabase.numberOfGames);
		Assert.NotEmpty(save.cardDatabase.getPlaylists());
		int unlocked = save.cardDatabase.numberOfUnlockedGames;
		Assert.True(unlocked > 0);

		// The player's state as a later start must find it.
		save.gameData.highScores.Insert(0, new HighScore("ZZZ", 9999, 7, DateTime.Now));
		save.gameData.highScores.RemoveAt(3);
		save.gameData.useDaily();
		save.cardDatabase.getPlaylists()[0].highscore = 4321;
		save.tutorialData.advanceTutorialTo(TutorialState.Completed);
		writeSave(program, save);

		string output = program.runWithoutException("wait 3", "tap 813 74", "wait 4", "tap 702 423", "wait 3", "look", "quit");
		Assert.Contains("Save: Loaded Save.", output);
		Assert.Matches(@"Daily hours: (0\.|\d(\.\d+)?E-)", output);	// the daily reward was used just now
		Assert.Contains("\"ZZZ\"", looks(output)[0]);
		Assert.Matches("\"9.999\"", looks(output)[0]);

		SaveData again = program.load();
		Assert.Equal(StoryState.Story1, again.storyData.storyState);
		Assert.Equal(unlocked, again.cardDatabase.numberOfUnlockedGames);
		Assert.Equal(4321, again.cardDatabase.getPlaylists().Max(p => p.highscore));
		Assert.Equal(DailyState.Bronze, again.gameData.dailyState);
		Assert.Equal("ZZZ", again.gameData.highScores[0].name);
		Assert.Equal(TutorialState.Completed, again.tutorialData.tutorialState);
	}
}
