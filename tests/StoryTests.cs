using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Story mode played from the title screen as a player plays it: the test reads the screen (`look`) and the log and
// answers, so it plays whichever microgame the interstitial announces. It taps the centres of what `look` lists; a
// game's world point (x,y) is at screen (480 + 73.7 x, 280 - 73.7 y). One test starts from a save prepared in-process with
// the program's own SaveManager (statics shared with the engine tests, hence the collection).
[Collection("engine")]
public class StoryTests
{
	// The program run interactively. Each batch of commands ends with an unknown command, "sync N", whose echo marks
	// where the batch's output ends.
	sealed class Player
	{
		public readonly ProgramRun program;
		public readonly List<string> log = new List<string>();
		public readonly StringBuilder errors = new StringBuilder();
		Process _process;
		int _batch;

		public Player(ProgramRun pProgram = null)
		{
			program = pProgram ?? new ProgramRun();
			_process = program.start();
			_process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
			_process.BeginErrorReadLine();
		}

		public List<string> send(params string[] pCommands)
		{
			string end = "sync " + ++_batch;
			foreach (string command in pCommands) _process.StandardInput.WriteLine(command);
			_process.StandardInput.WriteLine(end);
			_process.StandardInput.Flush();
			List<string> lines = new List<string>();
			for (string line; (line = _process.StandardOutput.ReadLine()) != null && line != "> " + end; )
			{
				if (!line.StartsWith("? sync ")) lines.Add(line);
			}
			log.AddRange(lines);
			return lines;
		}

		public void quit()
		{
			_process.StandardInput.WriteLine("quit");
			_process.StandardInput.Close();
			log.AddRange(_process.StandardOutput.ReadToEnd().Split('\n'));
			_process.WaitForExit();
		}
	}

	// What `look` lists: a name, its text if any, the centre of its rectangle.
	sealed class Item { public string name, text; public float x, y, w; }

	static readonly Regex ITEM = new Regex("^(.*?)(?: \"(.*)\")? \\[(-?\\d+),(-?\\d+) (\\d+)x(\\d+)\\]$");
	static readonly float[] DIFFICULTY = { 0, 0, 0.5f, 0.5f, 1 };
	const int WANTED = 1600;	// past the third of the high scores a new save starts with (1500)

	static List<Item> items(IEnumerable<string> pLines)
	{
		List<Item> found = new List<Item>();
		foreach (string line in pLines)
		{
			Match m = ITEM.Match(line);
			if (!m.Success) continue;
			float[] r = Enumerable.Range(3, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
			found.Add(new Item { name = m.Groups[1].Value, text = m.Groups[2].Success ? m.Groups[2].Value : null, x = r[0] + r[2] / 2, y = r[1] + r[3] / 2, w = r[2] });
		}
		return found;
	}

	static Item find(IEnumerable<string> pLines, string pName, string pText = null)
	{
		return items(pLines).FirstOrDefault(i => i.name == pName && (pText == null || i.text == pText));
	}

	static bool shows(IEnumerable<string> pLines, string pName, string pText = null) { return find(pLines, pName, pText) != null; }

	static string tap(Item pItem) { return string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", pItem.x, pItem.y); }

	static string at(string pCommand, double pX, double pY)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0} {1:0} {2:0}", pCommand, 480 + 73.684 * pX, 280 - 73.684 * pY);
	}

	static string tapOn(Player p, string pName, string pText = null)
	{
		Item item = find(p.send("look"), pName, pText);
		Assert.True(item != null, "not on screen: " + pName + " " + pText);
		return tap(item);
	}

	// One round of a run: the game dealt, and the score and the lost lives (X markers) its interstitial showed.
	sealed class Round { public string game; public int score, lost; }

	// Plays the run the lever started up to its gameover screen. Each round is dealt by the interstitial ("Name: X" in
	// the log); once the gameplay screen shows its timer bar it is played while the score is below pScore, then left
	// alone (the rounds are lost, so the run ends).
	static List<Round> playRun(Player p, int pScore)
	{
		List<Round> rounds = new List<Round>();
		int seen = p.log.Count, phase = 0;
		while (rounds.Count < 60)
		{
			Round round = new Round();
			bool faster = false;
			for (int wait = 0; ; wait++)
			{
				Assert.True(wait < 600, "no round dealt");
				List<string> lines = p.send("wait 0.1", "look");
				for (; seen < p.log.Count; seen++)
				{
					Match m = Regex.Match(p.log[seen], "^Name: (\\w+)$");
					if (m.Success) round.game = m.Groups[1].Value;
				}
				if (shows(lines, "TallyBG2") && rounds.Count > 0) return rounds;
				foreach (Item item in items(lines).Where(i => i.name == "TikiIslandFont" && i.text != null))
				{
					if (item.text == "Faster!") faster = true;
					if (Regex.IsMatch(item.text, "^\\d+$")) round.score = Math.Max(round.score, int.Parse(item.text));
				}
				round.lost = Math.Max(round.lost, items(lines).Count(i => i.name.StartsWith("Transitory") && i.w < 50));	// at its size
				if (round.game != null && shows(lines, "Frame_Middle")) break;
			}
			if (faster) phase++;
			rounds.Add(round);
			if (round.score < pScore) playGame(p, round.game, DIFFICULTY[Math.Min(phase, 4)]);
		}
		throw new Exception("the run did not end");
	}

	static bool playing(Player p) { return shows(p.send("look"), "Frame_Middle"); }

	// A player's answer to each game of the first chapters, from the game's start.
	static void playGame(Player p, string pGame, float pDifficulty)
	{
		List<string> c = new List<string>();
		switch (pGame)
		{
			case "WakeSquidward":	// taps on the sleeper
				p.send(Enumerable.Repeat(at("tap", 0.5, 0.25), 34).ToArray());
				break;
			case "MakeAngel":		// rubs
				c.Add("down 420 280");
				for (int i = 0; i < 80; i++) c.AddRange(new[] { "move 540 280", "move 420 280" });
				c.Add("up 420 280");
				p.send(c.ToArray());
				break;
			case "BlowBubble":		// two long breaths: each blows for at most the 1 s exhale clip
				for (int i = 0; i < 2; i++) p.send("down 480 280", "wait 1.1", "up 480 280", "wait 1.05");
				break;
			case "FightSandy":		// swipes all along, so the block is up whenever a kick lands
				for (int i = 0; i < 24 && playing(p); i++) p.send(Enumerable.Repeat(new[] { "down 600 280", "up 400 280" }, 15).SelectMany(s => s).ToArray());
				break;
			case "ClimbInEar":		// drags the climber along the path to the ear, the finger 0.25 below it
				double[] xs = { -3.5, -2.57, -1.55, -1.08, -0.94, -0.49, 0.57, 0.92, 1.05, 1.22, 2.1, 2.71, 3.1, 3.64, 4.43, 5.3, 6.09, 6.7 };
				double[] ys = { 0, 0.73, 0.8, -0.17, -1.24, -2.1, -1.73, -0.93, 0, 1.23, 1.49, 0.69, -0.43, -1.22, -1.34, -0.81, 0.8, 1.2 };
				double px = -3.5, py = 0.4;
				c.Add(at("down", px, py - 0.25));
				for (int i = 0; i < xs.Length; i++)
				{
					int n = Math.Max(1, (int)Math.Ceiling(Math.Sqrt((xs[i] - px) * (xs[i] - px) + (ys[i] - py) * (ys[i] - py)) / 0.3));
					for (int k = 1; k <= n; k++) c.Add(at("move", px + (xs[i] - px) * k / n, py + (ys[i] - py) * k / n - 0.25));
					px = xs[i];
					py = ys[i];
				}
				c.Add(at("up", px, py - 0.25));
				p.send(c.ToArray());
				break;
			case "LaunchViking":	// cranks seven turns around the wheel
				for (int k = 0; k <= 7 * 24; k++)
				{
					double a = k * Math.PI / 12;
					c.Add(at(k == 0 ? "down" : "move", -1 + 1.5 * Math.Cos(a), 1.5 * Math.Sin(a)));
				}
				c.Add(at("up", 0.5, 0));
				p.send(c.ToArray());
				break;
			case "JumpHole":		// jumps as the runner comes within 1.8 of the hole, watching it frame by frame
				float last = float.NaN;
				for (int f = 0, jumped = -99; f < 720; f++)
				{
					List<string> lines = p.send("wait 0.0167", "look");
					Item runner = items(lines).FirstOrDefault(i => i.name == "005_JumpHole" && Math.Abs(i.x - 480) > 15 && i.x > 0 && i.x < 960);
					if (f > 30 && !shows(lines, "Frame_Middle")) break;
					if (runner == null) continue;
					float x = Math.Abs(runner.x - 480) / 73.684f;
					if (x < last && x > 1.1f && x < 1.8f && f - jumped > 20)
					{
						p.send("tap 480 100");
						jumped = f;
					}
					last = x;
				}
				break;
			case "CollectJellyfish":	// nets the jellies that drift (the angry ones hardly move)
				for (int i = 0; i < 12; i++)
				{
					List<Item> before = items(p.send("look")).Where(j => j.name == "007_CollectJellyfish" && j.x > 0 && j.x < 960 && j.y > 0 && j.y < 560).ToList();
					List<Item> now = items(p.send("wait 0.1", "look")).Where(j => j.name == "007_CollectJellyfish" && j.x > 0 && j.x < 960 && j.y > 0 && j.y < 560).ToList();
					if (before.Count == 0 || now.Count == 0) break;
					Func<Item, Item> was = j => before.OrderBy(b => Math.Abs(b.x - j.x) + Math.Abs(b.y - j.y)).First();
					Item jelly = now.OrderByDescending(j => Math.Abs(was(j).x - j.x) + Math.Abs(was(j).y - j.y)).First();
					float x = jelly.x + (jelly.x - was(jelly).x) / 6;
					p.send(string.Format(CultureInfo.InvariantCulture, "down {0:0} {1:0}", x - 40, jelly.y), string.Format(CultureInfo.InvariantCulture, "move {0:0} {1:0}", x, jelly.y),
						string.Format(CultureInfo.InvariantCulture, "move {0:0} {1:0}", x + 40, jelly.y), string.Format(CultureInfo.InvariantCulture, "up {0:0} {1:0}", x + 40, jelly.y), "wait 0.6");
					if (!playing(p)) break;
				}
				break;
			case "DontFall":		// when he starts to fall, tilts hard one way, then the other, until he sways back
				for (int f = 1; f < 240 && (f % 10 != 0 || playing(p)); f++)
				{
					if (!p.send("wait 0.05").Contains("AlmostFalling")) continue;
					bool back = false;
					for (int k = 0; k < 26 && !back; k++) back = p.send(k < 5 ? "tilt 8 0 0" : "tilt -8 0 0").Contains("Tilting");
					p.send("tilt 0 0 0");
				}
				break;
		}
	}

	// Waits on the story gameover screen through the tally and the awards (a player taps each award card away) until it
	// offers the high-score entry ("highscore"), Replay and Menu ("buttons"), or leaves for the hub ("left").
	static string gameover(Player p)
	{
		int start = p.log.Count;
		for (int i = 0; i < 240; i++)
		{
			List<string> lines = p.send("wait 0.5", "look");
			if (shows(lines, "fancy_button") && shows(lines, "TikiIslandFont", "Enter High Score")) return "highscore";
			Item replay = find(lines, "TikiIslandFont", "Replay");
			if (replay != null && replay.x < 860)
			{
				p.send("wait 1");	// the tray settles
				return "buttons";
			}
			if (!shows(lines, "TallyBG2")) return "left";
			Item card = find(lines, "wumbozi_card");
			if (card != null && p.log.Skip(start).Contains("FINISHING TALLY")) p.send("wait 1", tap(card));
		}
		throw new Exception("the gameover screen offered nothing");
	}

	// Goes on to the hub, skipping any chapter cutscene on the way: the cutscenes seen (their S0n scenes).
	static List<string> toHub(Player p)
	{
		List<string> scenes = new List<string>();
		for (int i = 0; i < 60; i++)
		{
			List<string> lines = p.send("wait 0.5", "look");
			scenes.AddRange(items(lines).Select(it => it.name).Where(n => Regex.IsMatch(n, "^S0\\d$")).Except(scenes));
			Item skip = find(lines, "TikiIslandFont", "Skip");
			if (skip != null && skip.y > 400) p.send(tap(skip), "wait 2");
			else if (shows(lines, "MenuItems_Leaderboard") && shows(lines, "WumboMaster") && !shows(lines, "transition-swirl"))
			{
				p.send("wait 2");
				return scenes;
			}
		}
		throw new Exception("no hub");
	}

	// The high-score entry: two letters are refused (the entry stays open), three are saved and the leaderboard shows.
	static void enterInitials(Player p)
	{
		p.send(tapOn(p, "TikiIslandFont", "Enter High Score"), "wait 3");
		List<string> lines = p.send("type AB", "wait 0.5", tapOn(p, "TikiIslandFont", "Save"), "wait 1.5", "look");
		Assert.True(shows(lines, "name-box") && shows(lines, "TikiIslandFont", "AB_") && !shows(lines, "Leaderboard1"), "two letters were taken");
		lines = p.send(tapOn(p, "name-box"), "type ABC", "wait 0.5", "look");
		Assert.True(shows(lines, "TikiIslandFont", "ABC"));
		lines = p.send(tapOn(p, "TikiIslandFont", "Save"), "wait 0.5", "look");
		Assert.True(shows(lines, "Leaderboard1"));
	}

	[Fact]
	public void storyModeFromTheTitle()
	{
		Player p = new Player();
		// Title: the first-launch notice, then Play opens the first chapter's cutscene; its Skip leads to the hub.
		p.send("wait 3");
		p.send(tapOn(p, "TikiIslandFont", "OK"), "wait 1");
		p.send(tapOn(p, "TikiIslandFont", "Play"), "wait 3");
		Assert.Equal(new[] { "S01" }, toHub(p));

		// The lever starts a run, played well: rounds won and lost, each loss one more X among the lives.
		p.send(tapOn(p, "WumboMaster"));
		List<Round> run = playRun(p, WANTED);
		string summary = string.Join(", ", run.Select(r => r.game + " " + r.score + " " + r.lost));
		Assert.True(run.Count >= 3, summary);
		Assert.Contains(run.Zip(run.Skip(1), (a, b) => b.score > a.score), won => won);
		Assert.Contains(run.Zip(run.Skip(1), (a, b) => b.lost - a.lost), lost => lost == 1);
		Assert.True(run.Zip(run.Skip(1), (a, b) => b.lost - a.lost).All(lost => lost == 0 || lost == 1), summary);
		Assert.Equal(2, run.Last().lost);

		// Its gameover: the tally reaches the run's score, which passes Story1's award threshold (300), so the award card
		// (LaunchViking) is dealt and collected, with the collection notice; a score past the third high score (1500)
		// offers the initials.
		string offer = gameover(p);
		int score = run.Last().score;
		Assert.Contains("ADD AWARD? " + score, p.log);
		Assert.True(score >= 300, "score " + score);
		Assert.Contains("[analytics] itemCollected LaunchViking", p.log);
		Assert.Contains(p.log, line => Regex.IsMatch(line, "^TradeGothicFontNoStroke \"\\d+ of \\d+ collected\""));
		bool initials = offer == "highscore";
		if (initials) enterInitials(p);
		else Assert.Equal("left", offer);
		// The story moved on: the next chapter's cutscene plays on the way to the hub.
		Assert.Equal(new[] { "S02" }, toHub(p));

		// A run left alone scores too little for the chapter or a high score: Replay starts another run, Menu goes back.
		p.send(tapOn(p, "WumboMaster"));
		run = playRun(p, 0);
		Assert.Equal(new[] { 0, 1, 2 }, run.Select(r => r.lost).Distinct());
		Assert.Equal("buttons", gameover(p));
		Assert.DoesNotContain(p.send("look"), line => line.Contains("Enter High Score"));
		p.send(tapOn(p, "TikiIslandFont", "Replay"));
		Assert.NotEmpty(playRun(p, 0));
		Assert.Equal("buttons", gameover(p));
		p.send(tapOn(p, "TikiIslandFont", "Menu"));
		Assert.Empty(toHub(p));

		// Until a run passes the third high score: play again (a chapter may move on meanwhile).
		int runs = 3;
		for (int attempt = 0; !initials && attempt < 4; attempt++, runs++)
		{
			p.send(tapOn(p, "WumboMaster"));
			playRun(p, WANTED);
			offer = gameover(p);
			if (offer == "highscore")
			{
				enterInitials(p);
				initials = true;
			}
			else if (offer == "buttons") p.send(tapOn(p, "TikiIslandFont", "Menu"));
			toHub(p);
		}
		Assert.True(initials, "no run passed the third high score");

		// The hub's leaderboard lists the initials among the top three.
		List<string> board = p.send(tapOn(p, "MenuItems_Leaderboard"), "wait 2", "look");
		List<string> names = items(board).Where(i => i.name == "TradeGothicFont" && Regex.IsMatch(i.text, "^[A-Z]{3}$")).Select(i => i.text).ToList();
		Assert.Equal(3, names.Count);
		Assert.Contains("ABC", names);
		Assert.DoesNotContain("SQW", names);
		p.send(tapOn(p, "BackButtonV1"), "wait 1");

		// Quit saves: the save holds the chapter and the scores, and a second start goes to the hub with no cutscene.
		p.quit();
		Assert.DoesNotContain("Exception", p.errors.ToString());
		SaveData save = p.program.load();
		Assert.True(save.storyData.storyState >= StoryState.Story2, save.storyData.storyState.ToString());
		Assert.False(save.storyData.isStoryReady());
		Assert.Equal(runs, save.gameData.sessionsPlayed);	// one session each pull of the lever and each Replay
		Assert.Equal(names, save.gameData.highScores.Select(h => h.name));
		Assert.True(save.cardDatabase.getGameInfo("LaunchViking").unlocked > 0, "the award card is not unlocked");
		Player again = new Player(p.program);
		again.send("wait 3");
		again.send(tapOn(again, "TikiIslandFont", "Play"), "wait 1");
		Assert.Empty(toHub(again));
		Assert.True(shows(again.send(tapOn(again, "MenuItems_Leaderboard"), "wait 2", "look"), "TradeGothicFont", "ABC"));
		again.quit();
		Assert.DoesNotContain("Exception", again.errors.ToString());
	}

	[Fact]
	public void anAwardOpensTheNextRunOnly()
	{
		// A chapter-2 save holding chapter 1's award as its gameover leaves it: unlocked, pooled, newly rewarded. The next
		// run (the lever, rounds left alone) opens with it and does not deal it again; after a restart, the run after
		// opens with a game not played yet.
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story2, s => s.cardDatabase.newlyRewardedGames.Add(s.cardDatabase.unlockGames("LaunchViking")[0]));
		string[] run = { "wait 2", "tap 813 74", "wait 5", "tap 480 300", "wait 60" };
		string[] next = ProgramRun.dealt(program.runWithoutException(run)), after = ProgramRun.dealt(program.runWithoutException(run));
		Assert.Equal("LaunchViking", next[0]);
		Assert.Single(next, "LaunchViking");
		Assert.NotEqual("LaunchViking", after[0]);
	}

	[Fact]
	public void theChapterPlayedIsKeptAcrossARestart()
	{
		// Play opens the Story1 cutscene on a new save; once it has played, a restart's Play goes straight to the hub.
		Player p = new Player();
		p.send("wait 3");
		p.send(tapOn(p, "TikiIslandFont", "OK"), "wait 1");
		p.send(tapOn(p, "TikiIslandFont", "Play"), "wait 3");
		Assert.True(shows(p.send("look"), "S01"));
		p.quit();
		Assert.Equal(StoryState.Story1, p.program.load().storyData.storyState);
		Player again = new Player(p.program);
		again.send("wait 3");
		again.send(tapOn(again, "TikiIslandFont", "Play"), "wait 1");
		Assert.Empty(toHub(again));
		again.quit();
		Assert.DoesNotContain("Exception", p.errors.ToString() + again.errors.ToString());
	}

	[Fact]
	public void anEarlySkipStillLeadsToTheHub()
	{
		// Skip tapped in the first frame it is in place, while the bubble transition that opened the cutscene is still
		// on screen, leads to the hub.
		Player p = new Player();
		p.send("wait 3");
		p.send(tapOn(p, "TikiIslandFont", "OK"), "wait 1");
		p.send(tapOn(p, "TikiIslandFont", "Play"));
		Item skip = null;
		for (int f = 0; f < 180 && (skip == null || skip.y < 400); f++) skip = find(p.send("wait 0.0167", "look"), "TikiIslandFont", "Skip");
		Assert.True(shows(p.send("look"), "Story Transition"), "the transition has gone");
		List<string> lines = p.send(tap(skip), "wait 2", "look");
		Assert.True(shows(lines, "WumboMaster") && shows(lines, "MenuItems_Leaderboard"), "no hub");
		p.quit();
		Assert.DoesNotContain("Exception", p.errors.ToString());
	}

	[Fact]
	public void theLastChaptersSwitchTakesEarlySwipesAndASkipLeavesTheMusicOn()
	{
		// A save that has just reached chapter 5, whose cutscene plays on Play. Right swipes on the switch's spot from
		// before the switch is in place on do not throw; a Skip during the exchange that mutes the music turns it back on.
		string[] swipe = { "down 480 361", "move 560 361", "up 640 361" };
		Func<IEnumerable<string>, ProgramRun> cutscene = pInput =>
		{
			ProgramRun program = new ProgramRun();
			program.inSaveFolder(() =>
			{
				SaveData save = SaveManager.instance.reset();
				save.storyData._forceToStory(StoryState.Story5);
				save.gameData.logOpen();
				return SaveManager.instance.save();
			});
			program.runWithoutException(new[] { "wait 2", "tap 813 74", "wait 14" }.Concat(pInput).Concat(new[] { "quit" }).ToArray());
			return program;
		};
		cutscene(Enumerable.Range(0, 30).SelectMany(i => swipe.Concat(new[] { "wait 0.2" })));
		ProgramRun skipped = cutscene(Enumerable.Repeat("wait 0.1", 100).Concat(swipe).Concat(new[] { "wait 8", "tap 879 497", "wait 4" }));
		Assert.False(skipped.load().gameData.isMusicMuted, "the music stays muted");
	}
}
