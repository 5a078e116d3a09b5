/*
 * Provides debug switches: each CheckIfOption method returns a literal set in its own body, so
 * changing a behaviour means editing that literal and rebuilding. debugEnabled is the runtime
 * toggle here, a static flag the importers read to decide whether to log each loaded entry.
 */
using UnityEngine;
using System;

public class ConstantsDebug : MonoBehaviour {

	/// <summary>
	/// Being static, it is shared by every instance and readable without one, even though the class
	/// derives from MonoBehaviour.
	/// </summary>
	private static bool _debugEnabled = false;
	public static bool debugEnabled{
		get{return _debugEnabled;}
		set{_debugEnabled = value;}
	}

	public static bool CheckIfOptionSilenceAudio (){
		/*Debug Boolean*/ bool silenceAudio = false;
		return silenceAudio;
	}

	public static bool CheckIfOptionEditor (){
		/*Debug Boolean*/ bool editor = false;
		return editor;
	}

	public static bool CheckIfOptionSimulateSD (){
		/*Debug Boolean*/ bool simulateSD = false;
		return simulateSD;
	}

	public static bool CheckIfOptionShowBackgrounds (){
		/*Debug Boolean*/ bool showBackgrounds = true;
		return showBackgrounds;
	}

	public static bool CheckIfOptionDoTransition (){
		/*Debug Boolean*/ bool doTransition = true;
		return doTransition;
	}

	public static bool CheckIfOptionDoButtonRaycast (){
		/*Debug Boolean*/ bool doButtonRaycast = true;
		return doButtonRaycast;
	}

	public static bool CheckIfOptionStaticBuild (){
		/*Debug Boolean*/ bool staticBuild = false;
		return staticBuild;
	}

	public static bool CheckIfOptionDebugSwitch(){
		/*Debug Boolean*/ bool debugSwitch = false;
		return debugSwitch;
	}

	public static bool CheckIfOptionShowDebugText(){
		/*Debug Boolean*/ bool showDebugText = false;
		return showDebugText;
	}

	public static bool CheckIfOptionSaveFeature(){
		/*Debug Boolean*/ bool optionSave = true;
		return optionSave;
	}

	public static bool CheckIfOptionsShowVersion (){
		/*Debug Boolean*/ bool showVersion = false;
		return showVersion;
	}

	public static bool CheckIfOptionCutscene(){
		/*Debug Boolean*/ bool optionCutscene = true;
		return optionCutscene;
	}

	public static bool CheckIfOptionCountdown(){
		/*Debug Boolean*/ bool countdown = false;
		return countdown;
	}

	public static bool CheckIfOptionIAPSlide(){
		/*Debug Boolean*/ bool iapSlide = false;
		return iapSlide;
	}

	/// <summary>
	/// Both expansion switches return false, so the importers skip the expansion1 and expansion2
	/// sections of the games and cardpacks files.
	/// </summary>
	public static bool CheckIfOptionExpansion1(){
		/*Debug Boolean*/ bool expansion = false;
		return expansion;
	}

	public static bool CheckIfOptionExpansion2(){
		/*Debug Boolean*/ bool expansion = false;
		return expansion;
	}
}
