	
	public class WMSettings
	{		
		// Update this when changing the player's save structure so that all other players
		// will have their data wiped, ensuring that the save method is not decoding an
		// old structure.
		public const string gameSaveVersion = "v1.1.119";
		
		public static int bundleVersionCode;
		//bundleVersionCode is for refreshing our webcontent cache
		
		public static string buildDate 		= "5/25/15";
		public static string bundleVersion 	= "1.0.52";
		// bundleVersion can no longer be incremented.  You must rebuild the app in Xcode to change this value!!
		public static string shortBundleVersion = "1.0"; //just drops the build number off bundleVersion
	}
