using Xunit;

public class StartTests
{
	[Fact]
	public void opensAndQuits()
	{
		string output = new ProgramRun().run("wait 1", "look", "quit");
		Assert.Contains("OnApplicationQuit", output);
	}
}
