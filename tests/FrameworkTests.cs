using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rules of the framework the screens rest on. Everything here shares the engine stand-in's statics and the
// RalnoTec / ViewManager singletons, so these classes run one at a time (one collection), each with its own objects.
[CollectionDefinition("engine")]
public class EngineCollection { }

// WMData: a read of a missing key stores its default and reports it as a write.
[Collection("engine")]
public class DataTests
{
	class Recorder : WMData
	{
		public List<string> mutated = new List<string>();
		protected override void _onMutate(string pId) { mutated.Add(pId); }
	}

	[Fact]
	public void readingMissingKeyStoresDefaultAndFiresMutate()
	{
		Recorder data = new Recorder();
		Assert.Equal(0f, data.getFloat("f"));
		Assert.False(data.getBool("b"));
		Assert.Equal(string.Empty, data.getString("s"));
		Assert.True(data.floats.ContainsKey("f") && data.bools.ContainsKey("b") && data.strings.ContainsKey("s"));
		Assert.Equal(new[] { "f", "b", "s" }, data.mutated);

		data.getFloat("f");	// present now: no second write
		Assert.Equal(3, data.mutated.Count);
	}

	[Fact]
	public void ralnoTecSetDispatchesUpdateDisplayWithKey()
	{
		string key = "key_" + Guid.NewGuid().ToString("N");
		List<object> seen = new List<object>();
		WMEventDispatcher.EventDelegate listener = e => { if (Equals(e.data["value"], key)) seen.Add(e.data["value"]); };
		RalnoTec.instance.dispatcher.addEventListener("EVENT_UPDATE_DISPLAY", listener);
		RalnoTec.instance.setInt(key, 4);
		RalnoTec.instance.dispatcher.removeEventListener("EVENT_UPDATE_DISPLAY", listener);
		Assert.Single(seen);
	}
}

// WMRect and WMMath: the geometry hit tests use.
[Collection("engine")]
public class GeometryTests
{
	[Fact]
	public void intersectsOnlyWithOverlapNotSharedEdge()
	{
		WMRect a = new WMRect(0, 0, 2, 2);
		Assert.True(a.intersects(new WMRect(1, 1, 2, 2)));
		foreach (WMRect edge in new[] { new WMRect(2, 0, 2, 2), new WMRect(-2, 0, 2, 2), new WMRect(0, 2, 2, 2), new WMRect(0, -2, 2, 2) })
			Assert.False(a.intersects(edge));	// shares the right, left, bottom or top edge
	}

	[Fact]
	public void intersectionIsTheOverlapOrZero()
	{
		WMRect r = new WMRect(0, 0, 4, 4).intersection(new WMRect(1, 2, 5, 5));
		Assert.Equal(new[] { 1f, 2f, 3f, 2f }, new[] { r.x, r.y, r.width, r.height });
		WMRect none = new WMRect(0, 0, 1, 1).intersection(new WMRect(5, 5, 1, 1));
		Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { none.x, none.y, none.width, none.height });
	}

	[Fact]
	public void containsCountsEdgesAsInside()
	{
		WMRect a = new WMRect(1, 1, 2, 2);
		Assert.True(a.contains(1, 1) && a.contains(3, 3));
		Assert.False(a.contains(3.01f, 2) || a.contains(2, 0.99f));
	}

	[Fact]
	public void distanceIgnoresZ()
	{
		Assert.Equal(5f, WMMath.distBetweenPoints(new WMPoint(0, 0, 0), new WMPoint(3, 4, 100)), 3);
		Assert.Equal(25f, WMMath.distBetweenVecPointsSquared(new Vector3(0, 0, 0), new Vector3(3, 4, -7)), 3);
	}
}

// WMTweener: values move over the duration, land exactly at the end, and the end is reported once.
[Collection("engine")]
public class TweenTests
{
	[Fact]
	public void tweenReachesEndAfterDurationAndCompletesOnce()
	{
		WMTweener tweener = new WMTweener();
		WMData target = new WMData();
		int completed = 0;
		tweener.tween(target, 1f, WMTweener.tweenDict("x", 10)).onComplete(a => completed++);

		tweener.update(0.5f);
		Assert.Equal(5f, target.getFloat("x"), 2);
		Assert.Equal(0, completed);
		tweener.update(0.6f);
		Assert.Equal(10f, target.getFloat("x"));
		Assert.Equal(1, completed);
		tweener.update(1f);
		Assert.Equal(1, completed);
		Assert.False(tweener.hasTween(target));
	}

	[Fact]
	public void delayedTimerEndsAfterDelayPlusDuration()
	{
		WMTweener tweener = new WMTweener();
		float elapsed = 0f, endedAt = -1f;
		tweener.timer(0.5f, 0.5f).onComplete(a => endedAt = elapsed);
		for (int frame = 0; frame < 90; frame++) { elapsed += 1f / 60f; tweener.update(1f / 60f); }
		Assert.InRange(endedAt, 0.98f, 1.02f);
	}
}

// WMEventDispatcher: listeners of a type get the event; removal works, also from inside a dispatch.
[Collection("engine")]
public class EventTests
{
	[Fact]
	public void listenersOfTheTypeGetTheEvent()
	{
		WMEventDispatcher dispatcher = new WMEventDispatcher();
		List<WMEvent> got = new List<WMEvent>();
		dispatcher.addEventListener("a", e => got.Add(e));
		dispatcher.addEventListener("b", e => got.Add(null));
		WMEvent sent = WMEvent.EventWithKeysAndObjects("a", "n", 7);
		dispatcher.dispatchEvent(sent);
		Assert.Same(sent, Assert.Single(got));
		Assert.Equal(7, got[0].data["n"]);
	}

	[Fact]
	public void removedListenerIsNotCalled()
	{
		WMEventDispatcher dispatcher = new WMEventDispatcher();
		int calls = 0;
		WMEventDispatcher.EventDelegate listener = e => calls++;
		dispatcher.addEventListener("a", listener);
		dispatcher.removeEventListener("a", listener);
		dispatcher.dispatchEvent(new WMEvent("a", null));
		dispatcher.addEventListener("a", listener);	// the type works again after its last listener left
		dispatcher.dispatchEvent(new WMEvent("a", null));
		Assert.Equal(1, calls);
	}

	[Fact]
	public void listenerRemovingItselfDuringDispatchLeavesOthers()
	{
		WMEventDispatcher dispatcher = new WMEventDispatcher();
		int self = 0, other = 0;
		WMEventDispatcher.EventDelegate once = null;
		once = e => { self++; dispatcher.removeEventListener("a", once); };
		dispatcher.addEventListener("a", once);
		dispatcher.addEventListener("a", e => other++);
		dispatcher.dispatchEvent(new WMEvent("a", null));
		dispatcher.dispatchEvent(new WMEvent("a", null));
		Assert.Equal(1, self);
		Assert.Equal(2, other);
	}
}

// ScreenBase: a screen that tweens itself open or closed reaches OPEN, and CLOSE, when its tweens end.
[Collection("engine")]
public class ScreenTests
{
	[Fact]
	public void tweenedOpenAndCloseReportTheirEnd()
	{
		ScreenMainUI screen = new ScreenMainUI("MainUI");
		screen.open(true);
		for (int i = 0; i < 40; i++) screen.update(1f / 60f);
		Assert.Equal(ScreenBase.SCREEN_STATE.OPEN, screen.state);
		screen.close(true);
		for (int i = 0; i < 15; i++) screen.update(1f / 60f);
		Assert.Equal(ScreenBase.SCREEN_STATE.CLOSE, screen.state);
		screen.dispose();
	}
}

// WMSoundClip: a clip plays at the volume it is asked for, and muting then unmuting brings it back there.
[Collection("engine")]
public class SoundTests
{
	[Fact]
	public void clipPlaysAtTheVolumeAskedAndUnmutesBackToIt()
	{
		GameObject holder = new GameObject("Sound");
		WMSoundClip clip = new WMSoundClip(holder, new AudioClipCache(Resources.Load<AudioClip>("Sound/none"), "none"), 0.5f, false);
		AudioSource source = holder.GetComponent<AudioSource>();
		Assert.Equal(0.5f, source.volume);
		clip.volume = 0;
		clip.volume = 1;
		Assert.Equal(0.5f, source.volume);
		clip.dispose();
	}
}

// The scene Host builds and Main hands to ViewManager: two cameras (size 3.8 at z -10) and the UIContent root.
public static class Scene
{
	static GameObject _uiContent;
	static Camera _uiCamera;

	public static Transform uiContent { get { build(); return _uiContent.transform; } }

	static void build()
	{
		if (_uiContent != null) return;
		// Main loads the save before any click can play its sound; here a fresh default save (sound on) in a folder of
		// this run's own, written directly, so these tests do not rest on the games data import of a first start.
		string saves = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "framework-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saves);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => System.IO.Directory.Delete(saves, true);
		SaveManager.instance.save();
		_uiContent = new GameObject("UIContent");
		_uiContent.tag = "UIContent";
		_uiCamera = camera("UICamera");
		ViewManager.instance.uiCamera = new WMCamera(_uiCamera);
		ViewManager.instance.worldCamera = new WMCamera(camera("WorldCamera"));
		RalnoTec.instance.sound.setGameObject(new GameObject("Main"));
	}

	static Camera camera(string pName)
	{
		Camera c = new GameObject(pName).AddComponent<Camera>();
		c.orthographicSize = 3.8f;
		c.transform.position = new Vector3(0, 0, -10);
		return c;
	}

	// One frame with the pointer at world point (x, y), as Main runs it: input turns into events, then the frame ends.
	public static void pointer(float pX, float pY, bool pDown)
	{
		build();
		Vector3 s = _uiCamera.WorldToScreenPoint(new Vector3(pX, pY, 0));
		UnityEngine.Input.setMouse(s.x, s.y, pDown);
		RalnoTec.instance.input.update(1f / 60f);
		EnginePlayer.runFrame();
	}
}

// ButtonBase: a press and release inside is one click; anything else is none.
[Collection("engine")]
public class ButtonTests
{
	int _clicks;

	// A placeholder button (one unit square) at element (2, 1), i.e. world (2, -1), on the UI, as MenuBox builds them.
	ButtonBase button(bool pOnUI = true, float pX = 2, float pY = 1)
	{
		Scene.pointer(0, 0, false);
		ButtonBase b = new ButtonBase(new WMTweener(), "asset", "SquareButton", "x", pX, "y", pY, "z", -0.3f);
		if (pOnUI) b.rootTransform.parent = Scene.uiContent;
		b.render();
		b.dispatcher.addEventListener("solterexBtnClick", e => { Assert.Same(b, e.data["button"]); _clicks++; });
		return b;
	}

	void tap(float pDownX, float pDownY, float pUpX, float pUpY)
	{
		Scene.pointer(pDownX, pDownY, true);
		Scene.pointer(pUpX, pUpY, false);
	}

	[Fact]
	public void pressAndReleaseInsideClicksOnce()
	{
		ButtonBase b = button();
		tap(2.3f, -1.3f, 2.3f, -1.3f);
		Assert.Equal(1, _clicks);
		b.dispose();
	}

	[Fact]
	public void pressOutsideOrReleaseOutsideDoesNotClick()
	{
		ButtonBase b = button();
		tap(2.7f, -1f, 2f, -1f);
		tap(2f, -1f, 2f, -1.7f);
		Assert.Equal(0, _clicks);
		b.dispose();
	}

	[Fact]
	public void disabledButtonDoesNotClick()
	{
		ButtonBase b = button();
		b.disable();
		tap(2f, -1f, 2f, -1f);
		Assert.Equal(0, _clicks);
		b.dispose();
	}

	[Fact]
	public void customHitSizeReplacesSpriteBounds()
	{
		ButtonBase b = button();
		b.setCustomHitSize(4f, 1f);
		tap(3.8f, -1f, 3.8f, -1f);	// beyond the sprite, inside the 4-wide box
		Assert.Equal(1, _clicks);
		b.dispose();
	}

	[Fact]
	public void hitTestUsesTheCameraThatDrawsTheButton()
	{
		ButtonBase onUI = button(true, 0, 0), inWorld = button(false);
		Transform world = ViewManager.instance.worldCamera.camera.transform;
		world.position = new Vector3(2, -1, -10);	// the world scrolled: its button is now at the screen's centre, like the UI one
		try { tap(0, 0, 0, 0); }
		finally { world.position = new Vector3(0, 0, -10); }
		Assert.Equal(2, _clicks);
		onUI.dispose();
		inWorld.dispose();
	}
}

// The placeholder asset's clip ends each second with the event AnimatedElement turns into its complete delegates.
[Collection("engine")]
public class AnimationTests
{
	[Fact]
	public void placeholderClipEndReachesCompleteDelegate()
	{
		AnimatedElement element = new AnimatedElement("asset", "Anim" + Guid.NewGuid().ToString("N"));
		int completed = 0;
		element.addCompleteDelegate(() => completed++);
		element.animate("x");
		for (int i = 0; i < 50; i++) Animator.advanceAll(1f / 60f);
		Assert.Equal(0, completed);
		for (int i = 0; i < 12; i++) Animator.advanceAll(1f / 60f);
		Assert.Equal(1, completed);
		element.dispose();
	}
}

// TextElement.getSize measures the text as shown, times the element's scale.
[Collection("engine")]
public class TextTests
{
	static Vector3 size(string pText, float pScale = 1f)
	{
		TextElement text = new TextElement("asset", "TikiIslandFont", "text", pText, "scale", pScale);
		Vector3 s = text.getSize();
		text.dispose();
		return s;
	}

	[Fact]
	public void sizeGrowsWithLengthLinesAndScale()
	{
		Vector3 one = size("abc");
		Assert.True(size("abcdef").x > one.x);
		Assert.Equal(one.y, size("abcdef").y);
		Assert.True(size("abc\nabc").y > one.y);
		Assert.Equal(one.x * 2f, size("abc", 2f).x, 3);
	}
}
