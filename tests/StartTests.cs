using System.IO;
using Xunit;

public class StartTests
{
	const string NOTICE = "This game offers optional in-app purchases.";

	[Fact]
	public void firstStartShowsTheNoticeWhoseOkSavesThenEscapeOffersToQuit()
	{
		ProgramRun program = new ProgramRun();
		string output = program.run("wait 2", "look", "tap 474 111", "wait 1", "key escape", "wait 1", "look",
			"tap 386 90", "wait 1", "look", "key escape", "wait 1", "tap 570 93", "look");

		Assert.Contains("Save: Save file not found.", output);
		string[] looks = output.Split("> look");
		Assert.Contains(NOTICE, looks[1]);
		Assert.Contains("\"Play\"", looks[1]);
		Assert.True(File.Exists(Path.Combine(program.saveFolder, "saveInfo.dat")));
		Assert.DoesNotContain(NOTICE, looks[2]);
		Assert.Contains("Quit the game?", looks[2]);
		Assert.DoesNotContain("Quit the game?", looks[3]);
		// OK on the quit dialog ends the program before the last look.
		Assert.Equal(4, looks.Length);
		Assert.DoesNotContain("Exception", output);

		string second = program.run("wait 2", "look");
		Assert.Contains("Save: Loaded Save.", second);
		Assert.DoesNotContain(NOTICE, second);
	}
}
