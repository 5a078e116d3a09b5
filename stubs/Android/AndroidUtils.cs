// Stand-in for the project's Android device plug-in (AndroidUtils, the system auto-rotate setting): written for this project.
// The setting comes from the environment variable AUTO_ROTATE (1 = on, 0 = off), default 1.
using System;

public static class AndroidUtils
{
	public static int GetAutoRotateSetting()
	{
		string value = Environment.GetEnvironmentVariable("AUTO_ROTATE");
		return string.IsNullOrEmpty(value) ? 1 : int.Parse(value);
	}
}
