using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static ProgramRun;

// The microgames, reached as a player reaches them: a chapter-5 save whose last run rewarded the chosen games, so the
// hub's lever deals them first, in that order, and then the one other pooled game (the filler). Saves are prepared
// in-process with the program's own SaveManager (statics shared with the engine tests, hence the collection).
// Play is at (813,74), the lever at (480,300); the first round starts 6.8 s after the lever. A world point (x,y) of a
// game is at screen (480 + 73.7 x, 280 - 73.7 y).
[Collection("engine")]
public class MicrogameTests
{
	static readonly string[] TO_ROUND = { "wait 2", "tap 813 74", "wait 5", "tap 480 300", "wait 7" };

	// pRun's save: chapter 5, the notice seen, every game a player can get unlocked, none played, only pOrder and
	// pFiller pooled, and pOrder the newly rewarded games; then pMore's change.
	static void prepare(ProgramRun pRun, IEnumerable<string> pOrder, string pFiller, Action<SaveData> pMore = null)
	{
		pRun.prepare(StoryState.Story5, save =>
		{
			foreach (GameInfo game in save.cardDatabase.getAllGames())
			{
				if (game.unlocked == 0 && !game.special) game.unlocked = 1;
				game.isPooled = false;
			}
			save.cardDatabase.getGameInfo(pFiller).isPooled = true;
			foreach (string name in pOrder)
			{
				GameInfo game = save.cardDatabase.getGameInfo(name);
				game.isPooled = true;
				save.cardDatabase.newlyRewardedGames.Add(game);
			}
			if (pMore != null) pMore(save);
		});
	}

	// Deals pOrder (then pFiller), plays pInput from the first round's start, and checks that no script threw, that the
	// rounds came in that order and that the run went on to the filler: each round ended, its end animation included.
	static SaveData play(IList<string> pOrder, IEnumerable<string> pInput, double pSeconds, string pFiller = "DontRead")
	{
		ProgramRun program = new ProgramRun();
		prepare(program, pOrder, pFiller);
		string output = program.runWithoutException(TO_ROUND.Concat(pInput).Concat(new[] { "wait " + pSeconds, "quit" }).ToArray());
		Assert.Equal(pOrder.Concat(new[] { pFiller }), dealt(output).Take(pOrder.Count + 1));
		SaveData save = program.load();
		foreach (string name in pOrder) Assert.True(save.cardDatabase.getGameInfo(name).wasPlayed, name + " reported no result");
		return save;
	}

	// Plays pGame as the run's first round with pInput from its start: whether it was won. The run is closed 20 s into
	// that round: the filler is dealt by then, and pGame, dealt again after it, cannot have ended again.
	static bool won(string pGame, IEnumerable<string> pInput)
	{
		return play(new[] { pGame }, pInput, Math.Max(0.1, 20 - pInput.Sum(seconds))).cardDatabase.getGameInfo(pGame).wasWon;
	}

	// How long the host runs a command: waits by the frame, a tap two frames, a look none, the others one.
	static double seconds(string pCommand)
	{
		string[] cmd = pCommand.Split(' ');
		return cmd[0] == "wait" ? Math.Round(double.Parse(cmd[1], System.Globalization.CultureInfo.InvariantCulture) * 60) / 60 : cmd[0] == "tap" ? 2 / 60.0 : cmd[0] == "look" ? 0 : 1 / 60.0;
	}

	// The right input wins pGood, a wrong one loses pBad (both runs side by side).
	static void decides(string pGood, IEnumerable<string> pRight, string pBad, IEnumerable<string> pWrong)
	{
		Task<bool> good = Task.Run(() => won(pGood, pRight)), bad = Task.Run(() => won(pBad, pWrong));
		Assert.True(good.Result, pGood + " not won by the right input");
		Assert.False(bad.Result, pBad + " not lost by the wrong input");
	}

	static IEnumerable<string> repeat(int pCount, params string[] pCommands)
	{
		return Enumerable.Range(0, pCount).SelectMany(i => pCommands);
	}

	// A drag: pressed at the first point, moved through the others, released at the last.
	static IEnumerable<string> drag(params int[] pXY)
	{
		int n = pXY.Length / 2;
		return Enumerable.Range(0, n).Select(i => (i == 0 ? "down " : "move ") + pXY[2 * i] + " " + pXY[2 * i + 1])
			.Concat(new[] { "up " + pXY[2 * n - 2] + " " + pXY[2 * n - 1] });
	}

	// pTurns turns around (pX,pY) at radius pR, pressed at angle 0, 12 moves a turn.
	static IEnumerable<string> circle(int pX, int pY, int pR, int pTurns)
	{
		return drag(Enumerable.Range(0, 12 * pTurns + 1).SelectMany(k => new[] {
			(int)Math.Round(pX + pR * Math.Cos(k * Math.PI / 6)), (int)Math.Round(pY + pR * Math.Sin(k * Math.PI / 6)) }).ToArray());
	}

	[Fact]
	public void everyDealtGameRunsToItsEnd()
	{
		ProgramRun probe = new ProgramRun();
		prepare(probe, new string[0], "DontRead");
		List<GameInfo> all = probe.load().cardDatabase.getAllGames().ToList();
		// Bonus and CrackScreen are no rounds: neither ever finishes nor ends its animation (they look like World's
		// `_gameMod` overlays, which nothing sets). games.xml keeps them special and in no card pack, so no run deals them.
		Assert.Equal(new[] { "Bonus", "CrackScreen" }, all.Where(g => g.special && !g.isIAP).Select(g => g.name).OrderBy(n => n));
		string[] games = all.Where(g => !g.special || g.isIAP).Select(g => g.name).ToArray();
		Assert.Equal(92, games.Length);
		// Two rounds a run, untouched: a lost round costs one of the three lives, so the run always reaches the filler.
		Parallel.ForEach(Enumerable.Range(0, games.Length / 2), new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, i =>
		{
			string[] order = games.Skip(2 * i).Take(2).ToArray();
			play(order, new string[0], 60, order.Contains("DontRead") ? "DontTouchManowar" : "DontRead");
		});
	}

	[Fact]
	public void tapsOnTheSleeperWinAndTapsBesideHimDoNot()
	{
		decides("WakeSquidward", repeat(40, "tap 517 280"), "WakeSquidward", repeat(40, "tap 517 420"));
	}

	[Fact]
	public void swipesOnTheConeWinAndTapsDoNot()
	{
		decides("EatIceCream", repeat(12, "down 605 420", "move 605 330", "move 605 250", "up 605 250"),
			"EatIceCream", repeat(12, "tap 605 330"));
	}

	[Fact]
	public void aSwipeReleasedOnThePauseButtonIsNoShot()
	{
		// DunkHunk takes any swipe as its shot (this early, a miss that ends the round), but not one released on the
		// pause button at the top right: there the round goes on, and the same swipe released at the lower right ends it.
		Func<int, string> after = y =>
		{
			ProgramRun program = new ProgramRun();
			prepare(program, new[] { "DunkHunk" }, "DontRead");
			return looks(program.runWithoutException(TO_ROUND.Concat(drag(700, y, 800, y, 887, y)).Concat(new[] { "wait 1.5", "look" }).ToArray()))[0];
		};
		Assert.Contains("Frame_Middle", after(489));
		Assert.DoesNotContain("Frame_Middle", after(71));
	}

	[Fact]
	public void draggingTheRingsInWinsAndTheBunFirstLoses()
	{
		IEnumerable<string> rings = drag(627, 280, 550, 280, 480, 280).Concat(drag(406, 408, 440, 340, 480, 280)).Concat(drag(406, 152, 440, 220, 480, 280));
		// The burger is built from the bun up in every order the game picks, so the top bun first is always wrong.
		decides("JoinRings", rings, "PutFixinsOn", drag(480, 392, 480, 300, 480, 200, 480, 140));
		// A ring already on the bun, picked up and dropped there again, is not counted again.
		Assert.False(won("JoinRings", drag(627, 280, 550, 280, 480, 280).Concat(new[] { "tap 480 280", "tap 480 280" })), "won with one ring in");
	}

	[Fact]
	public void rubbingAcrossTheHooksWinsAndRubbingUpAndDownDoesNot()
	{
		decides("RideTheHooks", drag(repeat(60, "520 240 620 240").SelectMany(p => p.Split(' ')).Select(int.Parse).ToArray()),
			"RideTheHooks", drag(repeat(60, "560 190 560 290").SelectMany(p => p.Split(' ')).Select(int.Parse).ToArray()));
	}

	[Fact]
	public void tracingTheWholeHeartWinsAndHalfOfItDoesNot()
	{
		double[] x = { 0.236, -0.16, -0.6, -1.05, -1.49, -1.73, -1.73, -1.507, -1.05, -0.556, -0.121, 0.22, 0.622, 1.143, 1.612, 1.912, 1.914, 1.626, 1.19, 0.713 };
		double[] y = { 0.937, 0.81, 0.48, 0.2, -0.1, -0.52, -1.01, -1.463, -1.75, -1.752, -1.457, -1.41, -1.676, -1.71, -1.501, -1.057, -0.526, -0.102, 0.245, 0.588 };
		int[] dots = Enumerable.Range(0, x.Length).SelectMany(i => new[] { (int)Math.Round(480 + 73.68 * x[i]), (int)Math.Round(280 - 73.68 * y[i]) }).ToArray();
		decides("AddLove", drag(dots.Concat(dots.Take(2)).ToArray()), "AddLove", drag(dots.Take(20).ToArray()));
	}

	[Fact]
	public void aLineTracedInTwoGrabsStillReleasesItsBalloon()
	{
		// The first round's balloon (at 731,398) is let go halfway along its line, grabbed again and traced to the end.
		int[] line = { 731, 398, 728, 364, 678, 346, 631, 327, 589, 312, 543, 298, 503, 281, 457, 265, 414, 250, 369, 234, 330, 222, 296, 207, 259, 192, 207, 176 };
		Assert.True(won("VDayHearts", drag(line.Take(14).ToArray()).Concat(drag(line))));
	}

	[Fact]
	public void holdingAndReleasingWinsAndQuickTapsDoNot()
	{
		decides("BlowBubble", repeat(3, "down 480 280", "wait 1", "up 480 280", "wait 1.5"), "BlowBubble", repeat(20, "tap 480 280", "wait 0.3"));
	}

	[Fact]
	public void crankingRoundWinsAndRockingBackAndForthDoesNot()
	{
		decides("ActivateRing", circle(672, 206, 60, 5),
			"ActivateRing", drag(new[] { 732, 206 }.Concat(repeat(10, "724 236 702 258 724 236 732 206").SelectMany(p => p.Split(' ')).Select(int.Parse)).ToArray()));
	}

	[Fact]
	public void tiltingTowardTheTargetWinsAndTiltingOverLoses()
	{
		decides("FindPatrick", new[] { "tilt -1 0 0", "wait 4", "tilt 0 0 -1" }, "DontFall", new[] { "tilt 1 0 0", "wait 8", "tilt 0 0 -1" });
		Assert.True(won("WakeNeptune", new[] { "tilt 1 0 -1", "wait 1", "tilt 0 0 -1" }), "a strong sideways tilt did not wake the sleeper");
	}

	[Fact]
	public void shakingWinsAndGentleTiltsDoNot()
	{
		decides("MakeItSnow", repeat(15, "tilt 2 0 -1", "wait 0.25", "tilt -2 0 -1", "wait 0.25").Concat(new[] { "tilt 0 0 -1" }),
			"MakeItSnow", repeat(15, "tilt 0.3 0 -1", "wait 0.25", "tilt -0.3 0 -1", "wait 0.25").Concat(new[] { "tilt 0 0 -1" }));
	}

	[Fact]
	public void doingNothingWinsAndOneTouchLoses()
	{
		decides("DoNothing", new string[0], "DoNothing", new[] { "wait 1", "tap 480 280" });
	}

	[Fact]
	public void aTapDuringTheGameoverTallyFillsTheMeterOnce()
	{
		// With today's daily reward claimed, a do-nothing round won, then rounds lost untouched until the run is over. On the
		// gameover machine, a tap while the game score is counted into the light meter finishes that count; the daily bonus
		// is counted after it, and the meter ends as it does without the tap.
		Func<string, SessionData> after = pTap =>
		{
			ProgramRun program = new ProgramRun();
			prepare(program, new[] { "DoNothing" }, "DunkHunk", save => save.gameData.useDaily());
			program.runWithoutException(TO_ROUND.Concat(repeat(96, "wait 1")).Concat(new[] { "wait 1.5", pTap }).Concat(repeat(40, "wait 1")).Concat(new[] { "quit" }).ToArray());
			return program.load().gameData.session;
		};
		Task<SessionData> tapped = Task.Run(() => after("tap 480 280")), untouched = Task.Run(() => after("wait 0.033"));
		Assert.Equal(untouched.Result.meterNextLight, tapped.Result.meterNextLight);
		Assert.InRange(tapped.Result.meterScore, untouched.Result.meterScore - 5, untouched.Result.meterScore);	// the count's last step overshoots
	}

	// Seconds into the run at which each "Name: " line was printed (at the start of the command it printed under).
	static List<Tuple<string, double>> dealtAt(string pOutput)
	{
		List<Tuple<string, double>> dealt = new List<Tuple<string, double>>();
		double now = 0, start = 0;
		foreach (string line in pOutput.Split('\n'))
		{
			if (line.StartsWith("> "))
			{
				start = now;
				now += seconds(line.Substring(2));
			}
			else if (line.StartsWith("Name: ")) dealt.Add(Tuple.Create(line.Substring(6), start));
		}
		return dealt;
	}

	[Fact]
	public void sixWinsInARowBringTheHarderShorterPhaseToTheGames()
	{
		// The sleeper wants 33 taps at difficulty 0 and 27 at 0.5. Six do-nothing rounds, won by leaving them alone,
		// raise the phase twice: 6 s rounds at difficulty 0.5. Then the same 29 taps win, and an untouched round ends sooner.
		string[] order = { "WakeSquidward", "DoNothing", "DoNothing", "DoNothing", "DoNothing", "DoNothing", "DoNothing", "WakeSquidward", "WakeSquidward" };
		IEnumerable<string> input = repeat(29, "tap 517 280").Concat(repeat(438, "wait 0.25")).Concat(repeat(29, "tap 517 280")).Concat(repeat(160, "wait 0.25"));
		ProgramRun program = new ProgramRun();
		prepare(program, order, "DontRead");
		string output = program.runWithoutException(TO_ROUND.Take(4).Concat(repeat(28, "wait 0.25")).Concat(input).Concat(new[] { "quit" }).ToArray());
		List<Tuple<string, double>> dealt = dealtAt(output);
		Assert.Equal(order.Concat(new[] { "DontRead" }), dealt.Take(order.Length + 1).Select(d => d.Item1));
		SaveData save = program.load();
		Assert.True(save.cardDatabase.getGameInfo("WakeSquidward").wasWon);
		Assert.Equal(1, save.gameData.session.lives);					// the first and the last sleeper lost
		Assert.Equal(2f, save.gameData.session.difficultyPhase);
		double first = dealt[1].Item2 - dealt[0].Item2, last = dealt[9].Item2 - dealt[8].Item2;
		Assert.True(first > 20, "the first sleeper was not lost on its 10 s clock: " + first);
		Assert.True(last < first - 1.5, "the last sleeper's round was not shorter: " + last + " against " + first);
	}
}
