using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Starts the program as a player does (README's start), pipes commands in, and returns what it printed.
/// Each run is its own process with its own save folder, so runs repeat and a restart sees the save.
/// </summary>
public class ProgramRun
{
	static readonly object _saveFolderLock = new object();

	public readonly string saveFolder;

	public ProgramRun()
	{
		saveFolder = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(saveFolder);
	}

	// The program started in this run's save folder, its input, output and errors piped.
	public Process start()
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Program.dll"));
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		info.WorkingDirectory = AppContext.BaseDirectory;
		info.Environment["PERSISTENT_DATA_PATH"] = saveFolder;
		return Process.Start(info);
	}

	// A command may hold several, joined by newlines.
	public string run(params string[] pCommands)
	{
		using (Process process = start())
		{
			process.StandardInput.Write(string.Join("\n", pCommands) + "\n");
			process.StandardInput.Close();
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output + error.Result;
		}
	}

	// run, and no script threw (the host prints "Exception: ..." for each).
	public string runWithoutException(params string[] pCommands)
	{
		string output = run(pCommands);
		Assert.DoesNotContain("Exception", output);
		return output;
	}

	// pWork done in-process with this run's folder as the program's save folder. The program's SaveManager is a
	// singleton shared with the engine tests (hence their "engine" collection); the lock keeps parallel callers apart.
	public T inSaveFolder<T>(Func<T> pWork)
	{
		lock (_saveFolderLock)
		{
			string before = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
			try { return pWork(); }
			finally { Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", before); }
		}
	}

	// This run's save, written with the program's own SaveManager: a new game moved on to pStory as the story does,
	// the first-run notice seen, then pChange made.
	public SaveData prepare(StoryState pStory, Action<SaveData> pChange = null)
	{
		return inSaveFolder(() =>
		{
			SaveData save = SaveManager.instance.reset();
			save.storyData._forceToStory(pStory);
			save.storyData.doStory();
			save.gameData.logOpen();
			if (pChange != null) pChange(save);
			SaveManager.instance.save();
			return save;
		});
	}

	// The save the program left in this run's folder (read as SaveManager reads it; a missing save throws).
	public SaveData load()
	{
		using (FileStream file = File.OpenRead(Path.Combine(saveFolder, "saveInfo.dat")))
			return (SaveData)new BinaryFormatter().Deserialize(file);
	}

	// What each `look` printed, in order.
	public static string[] looks(string pOutput)
	{
		return Regex.Split(pOutput, "^> look\n", RegexOptions.Multiline).Skip(1)
			.Select(s => Regex.Split(s, "^> ", RegexOptions.Multiline)[0]).ToArray();
	}

	// The games the World dealt, in order.
	public static string[] dealt(string pOutput)
	{
		return Regex.Matches(pOutput, "^Name: (\\w+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
	}

	// How often pPart occurs in pText.
	public static int count(string pText, string pPart)
	{
		return Regex.Matches(pText, Regex.Escape(pPart)).Count;
	}
}
