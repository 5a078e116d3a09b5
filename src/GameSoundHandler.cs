/// <summary>
/// Game sound handler.
/// </summary>
public class GameSoundHandler
{
    /// <summary>
    /// Chooses the music path. Title and Cutscene pick a track from the saved story state; GameOver
    /// uses one fixed track and one fixed sting.
    /// </summary>
    public enum GameMusic
    {
        Title = 0,
        GameOver = 1,
        Cutscene = 2
    }

    /// <summary>
    /// PlayPhase sends each value to its own private handler. When gameplay begins, World calls
    /// Intro and then Loop one after the other, so an intro transition clip and the loop music
    /// start together.
    /// </summary>
    public enum GameSoundPhase
    {
        Intro = 0,
        Loop = 1,
        Win = 2,
        Lose = 3
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GameSoundHandler"/> class.
    /// </summary>
    public GameSoundHandler()
    {
    }

    /// <summary>
    /// Dispose this instance.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Plays the music.
    /// </summary>
    /// <param name="pMusicType">P music type.</param>
    public void PlayMusic(GameMusic pMusicType)
    {
        // Each branch starts a track through playMusic with true as the last argument. The story
        // state is read at the moment of the call, not cached.
        switch (pMusicType)
        {
            case GameMusic.Title:
                // Story5 and any story state not listed here share the default branch with the
                // Story1 clip. So the Title case always makes a playMusic call, whatever the saved
                // state is.
                switch (SaveManager.instance.saveData.storyData.storyState)
                {
                    case StoryState.Story1:
                        RalnoTec.instance.sound.playMusic("sbmg_titlescreen_splash_musicloopv11a", 0.5f, true);
                        break;

                    case StoryState.Story2:
                        RalnoTec.instance.sound.playMusic("sbmg_hub_cutsceen_normal_musicloopv11a", 0.5f, true);
                        break;

                    // The three Story3 variants share one track and are the only title case that
                    // passes 0.43 instead of 0.5.
                    case StoryState.Story3A:
                    case StoryState.Story3B:
                    case StoryState.Story3C:
                        RalnoTec.instance.sound.playMusic("sbmg_hub_cutsceen_chum_musicloopv11a", 0.43f, true);
                        break;

                    case StoryState.Story4:
                        RalnoTec.instance.sound.playMusic("sbmg_hub_cutsceen_void_musicloopv11a", 0.5f, true);
                        break;

                    case StoryState.Story5:
                    default:
                        RalnoTec.instance.sound.playMusic("sbmg_titlescreen_splash_musicloopv11a", 0.5f, true);
                        break;
                }
                break;

            // GameOver ignores the story state and passes 1 as its float, the same as every
            // Cutscene branch.
            case GameMusic.GameOver:
                RalnoTec.instance.sound.playMusic("sbmg_scorescreen_tally_musicloopv11a", 1f, true);
                break;

            case GameMusic.Cutscene:

                // This switch has no default branch. A story state not listed below makes no
                // playMusic call at all.
                switch (SaveManager.instance.saveData.storyData.storyState)
                {
                    case StoryState.Story1:
                    case StoryState.Story2:
                    case StoryState.Story5:
                        RalnoTec.instance.sound.playMusic("sbmg_hub_cutsceen_normal_musicloopv11a", 1f, true);
                        break;

                    case StoryState.Story3A:
                    case StoryState.Story3B:
                    case StoryState.Story3C:
                        RalnoTec.instance.sound.playMusic("sbmg_hub_cutsceen_chum_musicloopv11a", 1f, true);
                        break;

                    case StoryState.Story4:
                        RalnoTec.instance.sound.playMusic("sbmg_hub_cutsceen_void_musicloopv11a", 1f, true);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Plays the music sting.
    /// </summary>
    /// <param name="pMusicType">P music type.</param>
    public void PlayMusicEndSting(GameMusic pMusicType)
    {
        // End stings go through playClip rather than playMusic. Every call here passes the same
        // trailing arguments (true, false, false, 1) and differs only in clip and float.
        switch (pMusicType)
        {
            case GameMusic.Title:
                // Only Story4 selects the b title sting. Every other state, including Story5,
                // plays the a sting.
                if (SaveManager.instance.saveData.storyData.storyState == StoryState.Story4)
                {
                    RalnoTec.instance.sound.playClip("sbmg_titlescreen_splash_stingerv11b", 1, true, false, false, 1);
                }
                else
                {
                    RalnoTec.instance.sound.playClip("sbmg_titlescreen_splash_stingerv11a", 1, true, false, false, 1);
                }
                break;

            case GameMusic.GameOver:
                RalnoTec.instance.sound.playClip("sbmg_scorescreen_tally_stingerv11a", 0.7f, true, false, false, 1);
                break;

            case GameMusic.Cutscene:
                RalnoTec.instance.sound.playClip("sbmg_cutsceen_endv1", 0.5f, true, false, false, 1);
                break;
        }
    }

    /// <summary>
    /// Plays the phase.
    /// </summary>
    /// <param name="pPhase">P phase.</param>
    /// <param name="pCurrentGame">P current game.</param>
    public void PlayPhase(GameSoundPhase pPhase, GameInfo pCurrentGame)
    {
        // This is the only entry point to the four private handlers. A phase value outside the
        // listed cases plays nothing.
        switch (pPhase)
        {
            case GameSoundPhase.Intro:
                HandleIntroPhase(pCurrentGame);
                break;
            case GameSoundPhase.Loop:
                HandleLoopPhase(pCurrentGame);
                break;
            case GameSoundPhase.Lose:
                HandleLosePhase(pCurrentGame);
                break;
            case GameSoundPhase.Win:
                HandleWinPhase(pCurrentGame);
                break;
        }
    }

    /// <summary>
    /// Handles the win phase.
    /// </summary>
    /// <param name="pCurrentGame">P current game.</param>
    private void HandleWinPhase(GameInfo pCurrentGame)
    {
        // The win sting is keyed by the current game's soundSet. SoundSet.None plays nothing, and
        // so does any soundSet not listed, since there is no default.
        switch (pCurrentGame.soundSet)
        {
            case SoundSet.DoNothing:
                RalnoTec.instance.sound.playClip("sbmg_donothing_wait_stingerv11a", 0.7f, true, false, false, 1);
                break;

            // NoneSB and NonePat get the frantic stingers here even though they receive no intro
            // clip and no loop music.
            case SoundSet.NoneSB:
            case SoundSet.NonePat:
            case SoundSet.Frantic:
                // This is a coin flip. A draw from getRandom(-1f, 1f) above zero picks the v11a
                // stinger, and a draw of zero or below picks v22a.
                RalnoTec.instance.sound.playClip(WMUtils.getRandom(-1f, 1f) > 0f ? "sbmg_gameplay_frantic_stingerv11a" : "sbmg_gameplay_frantic_stingerv22a", 0.8f, true, false, false, 1);
                break;

            case SoundSet.Krabs:
                RalnoTec.instance.sound.playClip("sbmg_winnerstinger_krabsmusicv1", 0.7f, true, false, false, 1);
                break;

            // NoneSW reuses the squid winner stinger. It gets the squid loser stinger on a loss as
            // well.
            case SoundSet.NoneSW:
            case SoundSet.Squid:
                RalnoTec.instance.sound.playClip("sbmg_winnerstinger_squidmusicv1", 0.7f, true, false, false, 1);
                break;

            // Rock plays the same end stinger and float on both win and lose. Disco also shares
            // its clip but drops to 0.6 on a loss.
            case SoundSet.Rock:
                RalnoTec.instance.sound.playClip("sbmg_rockloop_endstingerv1", 0.7f, true, false, false, 1);
                break;

            case SoundSet.Disco:
                RalnoTec.instance.sound.playClip("sbmg_discoloop_endstingv2", 0.7f, true, false, false, 1);
                break;

            case SoundSet.None:
                break;
        }
    }

    /// <summary>
    /// Handles the lose phase.
    /// </summary>
    /// <param name="pCurrentGame">P current game.</param>
    private void HandleLosePhase(GameInfo pCurrentGame)
    {
        switch (pCurrentGame.soundSet)
        {
            // DoNothing loses with the frantic loser stinger, not a stinger from its own wait set.
            case SoundSet.DoNothing:
                RalnoTec.instance.sound.playClip("sbmg_loserstinger_franticmusicv1", 0.7f, true, false, false, 1);
                break;

            case SoundSet.NoneSB:
            case SoundSet.NonePat:
            case SoundSet.Frantic:
                // This uses the same coin flip as the win phase: a draw above zero picks v11b,
                // otherwise v22b. Both are played at 0.6 rather than the win's 0.8.
                RalnoTec.instance.sound.playClip(WMUtils.getRandom(-1f, 1f) > 0f ? "sbmg_gameplay_frantic_stingerv11b" : "sbmg_gameplay_frantic_stingerv22b", 0.6f, true, false, false, 1);
                break;

            case SoundSet.Krabs:
                RalnoTec.instance.sound.playClip("sbmg_loserstinger_krabsmusicv1", 0.6f, true, false, false, 1);
                break;

            case SoundSet.NoneSW:
            case SoundSet.Squid:
                RalnoTec.instance.sound.playClip("sbmg_loserstinger_squidmusicv1", 0.6f, true, false, false, 1);
                break;

            case SoundSet.Rock:
                RalnoTec.instance.sound.playClip("sbmg_rockloop_endstingerv1", 0.7f, true, false, false, 1);
                break;

            case SoundSet.Disco:
                RalnoTec.instance.sound.playClip("sbmg_discoloop_endstingv2", 0.6f, true, false, false, 1);
                break;

            case SoundSet.None:
                break;
        }
    }

    /// <summary>
    /// Handles the intro phase.
    /// </summary>
    /// <param name="pCurrentGame">P current game.</param>
    private void HandleIntroPhase(GameInfo pCurrentGame)
    {
        // This picks the intro transition clip. The None variants fall through to no call, so
        // those games start with no transition clip.
        switch (pCurrentGame.soundSet)
        {
            case SoundSet.DoNothing:
                RalnoTec.instance.sound.playClip("sbmg_introtrans_waitingmusicv1", 0.7f, true, false, false, 1);
                break;

            case SoundSet.Frantic:
            case SoundSet.Disco:
            case SoundSet.Rock:
                // There are two nested draws. A float draw of zero or below builds the name by
                // appending getRandom(1, 2) to "sbmg_introtrans_franticmusicv"; for example, a
                // result of 1 gives "sbmg_introtrans_franticmusicv1". A draw above zero picks the
                // fixed v1a clip instead.
                RalnoTec.instance.sound.playClip(WMUtils.getRandom(-1f, 1f) <= 0f ? "sbmg_introtrans_franticmusicv" + WMUtils.getRandom(1, 2) : "sbmg_introtrans_franticmusicv1a", 0.6f, true, false, false, 1);
                break;

            case SoundSet.Krabs:
                RalnoTec.instance.sound.playClip("sbmg_introtrans_krabsmusicv1", 0.6f, true, false, false, 1);
                break;

            case SoundSet.Squid:
                // Unlike the frantic flips, this test uses >=. A draw of exactly zero picks the
                // main squid clip, and only negative draws pick the alt.
                RalnoTec.instance.sound.playClip(WMUtils.getRandom(-1f, 1f) >= 0f ? "sbmg_introtrans_squidmusicv1" : "sbmg_introtrans_squidmusicv1alt", 1, true, false, false, 1);
                break;

            // Listing these four explicitly documents that they are silent in the intro phase. Any
            // other unlisted soundSet is silent too, since there is no default.
            case SoundSet.None:
            case SoundSet.NoneSB:
            case SoundSet.NonePat:
            case SoundSet.NoneSW:
                break;
        }
    }

    /// <summary>
    /// Handles the loop phase.
    /// </summary>
    /// <param name="pCurrentGame">P current game.</param>
    private void HandleLoopPhase(GameInfo pCurrentGame)
    {
        // Only the loop phase uses playMusic. The intro, win and lose handlers all play one-off
        // clips through playClip.
        switch (pCurrentGame.soundSet)
        {
            case SoundSet.DoNothing:
                RalnoTec.instance.sound.playMusic("sbmg_donothing_wait_musicloopv11a", 0.7f, true);
                break;

            case SoundSet.Frantic:
                RalnoTec.instance.sound.playMusic("sbmg_gameplay_frantic_musicloopv11a", 0.6f, true);
                break;

            case SoundSet.Krabs:
                // Krabs and Squid use their own tracks at 0.8 and 1. Rock and Disco below also
                // pass 1, written as an int.
                RalnoTec.instance.sound.playMusic("sbmg_krabs_10sec_musicv1a", 0.8f, true);
                break;

            case SoundSet.Squid:
                RalnoTec.instance.sound.playMusic("sbmg_squid_10sec_musicv1d", 1f, true);
                break;

            case SoundSet.Rock:
                RalnoTec.instance.sound.playMusic("sbmg_rockloopv1", 1, true);
                break;

            case SoundSet.Disco:
                RalnoTec.instance.sound.playMusic("sbmg_discoloopv2", 1, true);
                break;
            // Unlike the other handlers, the None variants here actively call stopMusic instead of
            // making no call. This means a track started earlier, such as by PlayMusic, is not
            // left to carry on through gameplay.
            case SoundSet.None:
            case SoundSet.NoneSB:
            case SoundSet.NonePat:
            case SoundSet.NoneSW:
                RalnoTec.instance.sound.stopMusic();
                break;
        }
    }
}
