/*
 * Starts the program on a fresh save folder and checks the first-launch notice: its OK writes
 * saveInfo.dat, so a restart loads the save without the notice, and while the notice is open it
 * takes taps meant for the title.
 */
using System.IO;
using Xunit;
using static ProgramRun;

public class StartTests
{
	const string NOTICE = "This game offers optional in-app purchases.";

	[Fact]
	public void firstStartShowsTheNoticeWhoseOkSavesThenEscapeOffersToQuit()
	{
		ProgramRun program = new ProgramRun();
		// The first escape's quit dialog is closed by the tap at (386,90); the second escape's
		// dialog gets OK at (570,93).
		string output = program.runWithoutException("wait 2", "look", "tap 474 111", "wait 1", "key escape", "wait 1", "look",
			"tap 386 90", "wait 1", "look", "key escape", "wait 1", "tap 570 93", "look");

		Assert.Contains("Save: Save file not found.", output);
		string[] seen = looks(output);
		Assert.Contains(NOTICE, seen[0]);
		Assert.Contains("\"Play\"", seen[0]);
		Assert.True(File.Exists(Path.Combine(program.saveFolder, "saveInfo.dat")));
		Assert.DoesNotContain(NOTICE, seen[1]);
		Assert.Contains("Quit the game?", seen[1]);
		Assert.DoesNotContain("Quit the game?", seen[2]);
		// OK on the quit dialog ends the program before the last look.
		Assert.Equal(3, seen.Length);

		// The same folder again, so this start reads what the notice's OK saved.
		string second = program.run("wait 2", "look");
		Assert.Contains("Save: Loaded Save.", second);
		Assert.DoesNotContain(NOTICE, second);
	}

	[Fact]
	public void playUnderTheOpenNoticeDoesNothingWhileTheNoticesOwnOkClicks()
	{
		// The same tap at (812,74) is sent before and after the notice's OK, so only the notice
		// differs between the two looks.
		string[] seen = looks(new ProgramRun().runWithoutException("wait 2", "tap 812 74", "wait 3", "look", "tap 474 111", "wait 1",
			"tap 812 74", "wait 3", "look"));

		Assert.Contains(NOTICE, seen[0]);	// the notice's click wall took the tap
		Assert.DoesNotContain("\"Skip\"", seen[0]);
		Assert.DoesNotContain(NOTICE, seen[1]);
		Assert.Contains("\"Skip\"", seen[1]);	// the first cutscene
	}
}
