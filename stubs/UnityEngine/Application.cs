// Stand-in for the Unity engine (UnityEngine.Application, SystemLanguage): not Unity's code; written for this project so it runs without Unity.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		// $PERSISTENT_DATA_PATH, else ~/.local/share/<assembly name>; made if missing.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					string app = (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName().Name;
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", app);
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// Unity's data folder differs; here it is the program's own folder, and streaming assets
		/// lie under its Resources subfolder.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "Resources", "StreamingAssets"); } }

		// English unless $SYSTEM_LANGUAGE names another SystemLanguage value.
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage lang;
				string env = Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE");
				return Enum.TryParse(env, true, out lang) && Enum.IsDefined(typeof(SystemLanguage), lang) ? lang : SystemLanguage.English;
			}
		}

		public static bool runInBackground { get; set; }

		/// <summary>
		/// Only prints the address, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("[OpenURL] " + url); }
		public static void Quit() { EnginePlayer.quit(); }
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese
	}
}
