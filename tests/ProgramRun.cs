using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Starts the program as a player does (README's start), pipes commands in, and returns what it printed.
/// Each run is its own process with its own save folder, so runs repeat and a restart sees the save.
/// </summary>
public class ProgramRun
{
	public readonly string saveFolder;

	public ProgramRun()
	{
		saveFolder = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(saveFolder);
	}

	public string run(params string[] pCommands)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Program.dll"));
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		info.WorkingDirectory = AppContext.BaseDirectory;
		info.Environment["PERSISTENT_DATA_PATH"] = saveFolder;
		using (Process process = Process.Start(info))
		{
			process.StandardInput.Write(string.Join("\n", pCommands) + "\n");
			process.StandardInput.Close();
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output + error.Result;
		}
	}
}
