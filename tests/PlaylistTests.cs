using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static ProgramRun;

// Playlists and all-stars, from the hub's Patrick button. Saves are prepared in-process with the program's own
// SaveManager (statics shared with the engine tests, hence the collection): the story forced to the chapter that
// unlocks the feature (playlists in Story3A, all-stars in Story5), as a player who has got there. Screen points: the
// title's Play (788,49), Patrick (259,152); playlist slots 1 and 2 (335,300) and (335,126); on a chosen playlist Play
// (480,59), Edit (192,59), Delete (768,59), the delete box's OK (564,87); in the editor Save (864,504), the unlocked
// cards on top and the 12 places below (1-5 at (480,117) (588,116) (681,110) (746,102) (775,92)); on the gameovers
// Again (296,92) and Exit (664,96); the All-Stars tab (624,504), the Sandy card (322,267) and its Play (664,206).
[Collection("engine")]
public class PlaylistTests
{
	static readonly string[] TO_PLAYLISTS = { "wait 2", "tap 788 49", "wait 6", "tap 259 152", "wait 5" };
	static readonly string[] SIX_GAMES = { "DoNothing", "DontTouchJelly", "WakeSquidward", "BlowBubble", "MakeAngel", "FightSandy" };

	// Editor cards as the Story3A save below lays them out.
	static readonly int[] DO_NOTHING = { 580, 352 }, JELLY = { 771, 325 }, SQUIDWARD = { 188, 325 }, BUBBLE = { 381, 352 },
		ANGEL = { 941, 274 }, SANDY = { 20, 274 };

	// Story3A, with three Stop games won as well; pLists fills playlists 1, 2.. with SIX_GAMES
	// and these best scores.
	static ProgramRun playlistsSave(params int[] pLists)
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story3A, save =>
		{
			save.cardDatabase.unlockGames("DoNothing", "DontTouchJelly", "DontWakeSandy");
			IList<PlaylistInfo> lists = save.cardDatabase.getPlaylists();
			for (int i = 0; i < pLists.Length; i++)
			{
				lists[i].update((string[])SIX_GAMES.Clone());
				lists[i].highscore = pLists[i];
			}
		});
		return program;
	}

	static string run(ProgramRun pRun, params IEnumerable<string>[] pCommands)
	{
		return pRun.runWithoutException(pCommands.SelectMany(c => c).Concat(new[] { "quit" }).ToArray());
	}

	static string[] c(params string[] pCommands) { return pCommands; }

	// A card dragged from one point to another: pressed, pulled, released.
	static string[] drag(int[] pFrom, int pX, int pY)
	{
		return c("down " + pFrom[0] + " " + pFrom[1], "move " + pFrom[0] + " " + (pFrom[1] - 20),
			"move " + (pFrom[0] + pX) / 2 + " " + (pFrom[1] + pY) / 2, "move " + pX + " " + pY, "up " + pX + " " + pY, "wait 1");
	}

	// A swipe to the left along the places, which brings the next free place under (772,92).
	static readonly string[] SLIDE_PLACES = { "down 700 100", "move 650 100", "move 500 100", "move 300 100", "up 300 100", "wait 1" };

	// The best score on a chosen playlist or all-star card.
	static int cardBest(string pLook)
	{
		return int.Parse(Regex.Match(pLook, "\"Top score:\\s*(\\d+)\"").Groups[1].Value);
	}

	// A gameover's score (its last number in TitleGothicFont) and best (the number after "Top Score").
	static int[] gameover(string pLook)
	{
		Assert.Contains("new_playlist_win", pLook);
		int score = int.Parse(Regex.Matches(pLook, "TitleGothicFont \"(\\d+)\"").Last().Groups[1].Value);
		int best = int.Parse(Regex.Match(pLook, "TikiIslandFont \"Top Score\" \\[[^\\]]*\\]\nTikiIslandFont \"(\\d+)\"").Groups[1].Value);
		return new[] { score, best };
	}

	[Fact]
	public void playlistIsBuiltSavedPlayedEditedAndDeleted()
	{
		ProgramRun program = playlistsSave();

		// Built in the editor from the empty slot 1 (six games, two of them Stop games) and saved.
		string output = run(program, TO_PLAYLISTS, c("tap 335 300", "wait 3"), drag(DO_NOTHING, 480, 117), drag(JELLY, 588, 116),
			drag(SQUIDWARD, 681, 110), drag(BUBBLE, 746, 102), drag(ANGEL, 775, 92), SLIDE_PLACES, drag(SANDY, 772, 92),
			c("tap 864 504", "wait 2"));
		Assert.Contains("Create: 1", output);
		Assert.Contains("[analytics] playlist playlistAdd 1", output);

		// After a restart it is there; played until the lives run out, its gameover keeps the score as the list's best.
		output = run(program, TO_PLAYLISTS, c("tap 335 300", "wait 2", "look", "tap 480 59", "wait 100", "look",
			"tap 664 96", "wait 5", "tap 335 300", "wait 2", "look"));
		string[] shown = looks(output);
		Assert.DoesNotContain("Create: 1", output);
		foreach (string title in new[] { "Do Nothing", "Don't Touch Jelly", "Wake Squidward", "Blow Bubble", "Make Angel", "Fight Sandy" })
			Assert.Contains("TikiIslandFont \"" + title + "\"", shown[0]);
		Assert.Equal(0, cardBest(shown[0]));
		string[] played = dealt(output);
		Assert.Equal(Enumerable.Range(0, played.Length).Select(i => SIX_GAMES[i % 6]), played);
		int[] result = gameover(shown[1]);
		Assert.True(result[0] > 0);
		Assert.Equal(result[0], result[1]);
		Assert.Equal(result[0], cardBest(shown[2]));

		// The best survives a restart; the playlist is edited (Do Nothing's place given to Blow Bubble, which starts
		// the list afresh) and then deleted, which leaves slot 1 empty for the editor again.
		output = run(program, TO_PLAYLISTS, c("tap 335 300", "wait 2", "look", "tap 192 59", "wait 3"), drag(BUBBLE, 480, 117),
			c("tap 864 504", "wait 3", "tap 335 300", "wait 2", "look", "tap 768 59", "wait 2", "tap 564 87", "wait 3"));
		shown = looks(output);
		Assert.Equal(result[0], cardBest(shown[0]));
		Assert.Contains("[analytics] playlist playlistEdit 1", output);
		Assert.DoesNotContain("\"Do Nothing\"", shown[1]);
		Assert.Equal(2, count(shown[1], "TikiIslandFont \"Blow Bubble\""));
		Assert.Equal(0, cardBest(shown[1]));
		Assert.Contains("[analytics] playlist playlistRemove 1", output);
		Assert.Contains("Create: 1", run(program, TO_PLAYLISTS, c("tap 335 300", "wait 2")));
	}

	[Fact]
	public void allstarListIsPlayedToItsGameover()
	{
		ProgramRun program = new ProgramRun();
		program.prepare(StoryState.Story5, save => save.cardDatabase.unlockAllStarCards("allstar.sandy"));
		string[] sandy = { "MeetSandy", "FightSandy", "DontWakeSandy", "DontFall", "JumpHole" };

		// Played from its card, to the gameover, again, and back to the all-stars.
		string output = run(program, TO_PLAYLISTS, c("tap 624 504", "wait 2", "tap 322 267", "wait 2", "look", "tap 664 206",
			"wait 150", "look", "tap 296 92", "wait 150", "look", "tap 664 96", "wait 5", "tap 322 267", "wait 2", "look"));
		string[] shown = looks(output);
		Assert.Equal(0, cardBest(shown[0]));
		string[] played = dealt(output);
		int first = Array.IndexOf(played, "MeetSandy", 1);
		Assert.True(first > 0, "Again did not replay the list");
		Assert.Equal(played.Select((n, i) => sandy[(i < first ? i : i - first) % 5]), played);
		Assert.Contains("ScoreBox", shown[1]);
		int[] result = gameover(shown[1]), again = gameover(shown[2]);
		Assert.True(result[0] > 0);
		Assert.Equal(result[0], result[1]);
		Assert.Equal(Math.Max(result[0], again[0]), again[1]);
		Assert.Contains("screen_pl_allstar", output);
		Assert.Equal(again[1], cardBest(shown[3]));

		// Its best is saved.
		output = run(program, TO_PLAYLISTS, c("tap 624 504", "wait 2", "tap 322 267", "wait 2", "look"));
		Assert.Equal(again[1], cardBest(looks(output)[0]));
	}

	[Fact]
	public void saveNeedsSixGames()
	{
		ProgramRun program = playlistsSave(0);

		// Edited down to five (the game in place 2 pulled out): Save refuses, also after a card is dropped on a filled
		// place; a sixth in the empty place lets it save.
		string output = run(program, TO_PLAYLISTS, c("tap 335 300", "wait 2", "tap 192 59", "wait 3"), drag(new[] { 588, 116 }, 588, 300),
			c("wait 8", "tap 864 504", "wait 1", "look"), drag(BUBBLE, 480, 117), c("tap 864 504", "wait 1"), drag(ANGEL, 588, 116),
			c("tap 864 504", "wait 2"));
		Assert.Contains("Add more games to save this playlist.", looks(output)[0]);
		int saved = output.IndexOf("Updating Playlist");
		Assert.True(saved > output.LastIndexOf("> tap 864 504"), "saved with fewer than six games");
		Assert.Contains("[analytics] playlist playlistEdit 1", output);
	}

	[Fact]
	public void atMostTwoStopGames()
	{
		ProgramRun program = playlistsSave();

		// A third Stop game is turned away; the place takes another game; a Stop game pulled out frees room for one.
		string output = run(program, TO_PLAYLISTS, c("tap 335 300", "wait 3"), drag(DO_NOTHING, 480, 117), drag(JELLY, 588, 116),
			drag(DO_NOTHING, 681, 110), c("look"), drag(SQUIDWARD, 681, 110), drag(new[] { 588, 116 }, 588, 300), c("wait 1"),
			drag(DO_NOTHING, 588, 116), c("look"));
		string[] shown = looks(output);
		Assert.Contains("A playlist can hold only two do-nothing games.", shown[0]);
		Assert.Equal(2, count(shown[0], "TikiIslandFont \"Do Nothing\""));	// the card on top and place 1
		Assert.Equal(3, count(shown[1], "TikiIslandFont \"Do Nothing\""));
		Assert.Equal(1, count(shown[1], "TikiIslandFont \"Don't Touch Jelly\""));
		Assert.Equal(2, count(shown[1], "TikiIslandFont \"Wake Squidward\""));
	}

	[Fact]
	public void bestScoreIsKeptPerList()
	{
		ProgramRun program = playlistsSave(5000, 0);

		// A lower score leaves list 1's best; list 2, the same games, gets its own.
		string output = run(program, TO_PLAYLISTS, c("tap 335 300", "wait 2", "tap 480 59", "wait 100", "look", "tap 664 96",
			"wait 5", "tap 335 126", "wait 2", "look", "tap 480 59", "wait 100", "look"));
		string[] shown = looks(output);
		int[] first = gameover(shown[0]), second = gameover(shown[2]);
		Assert.InRange(first[0], 1, 4999);
		Assert.Equal(5000, first[1]);
		Assert.Equal(0, cardBest(shown[1]));
		Assert.Equal(second[0], second[1]);

		output = run(program, TO_PLAYLISTS, c("tap 335 300", "wait 2", "look", "tap 900 300", "wait 1", "tap 335 126", "wait 2", "look"));
		shown = looks(output);
		Assert.Equal(5000, cardBest(shown[0]));
		Assert.Equal(second[0], cardBest(shown[1]));
	}
}
