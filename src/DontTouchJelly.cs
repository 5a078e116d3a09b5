/*
 * Runs a minigame that is won by not touching the screen. Any press or drag clears the win flag
 * and calls Finish, unless it lands inside a small box around (0.85·VIEW_W, −0.75·VIEW_H). During
 * play, SetStateDontTouch moves the main animation through a loop. Random timers and animation
 * events take turns, switching it between idle clips and net clips. On finish, _onTransition
 * removes the jellyfish. A loss then starts a chain (Zap, Ashes, AshesIdle) that onAnimationEvent
 * advances; a win swaps the background and tweens the main animation across the screen. loseLoop
 * counts events of the final clip and sets endAnimComplete after enough of them.
 */
using UnityEngine;

public class DontTouchJelly : Game
{
    /// <summary>
    /// Shared by the win and lose end clips. Only one of those clips plays per game, so one counter
    /// serves both.
    /// </summary>
    private int loseLoop;

    private enum StateDontTouch
    {
        None,
        Idle,
        GetNet,
        IdleNet,
        ActionNet1,
        ActionNet2,
        Zap,
        Ashes,
        AshesIdle,
    }

    /// <summary>
    /// Only SetStateDontTouch writes this field, and each write also starts that state's clip.
    /// </summary>
    private StateDontTouch _stateDontTouch;

    private Element _bg;
    /// <summary>
    /// The runtime type is JellyFish[] (see the constructor). Array covariance means only JellyFish
    /// instances can be stored in it.
    /// </summary>
    private AnimatedElement[] _jellys;
    private JellyFish _jellyGroup;
    private Element _shadow;

    private int numJellys = 3;

    public DontTouchJelly() : base()
    {
        // The jelly count grows with difficulty, and the cast truncates toward zero. With
        // _difficulty 0.5 the count is 3 + (int)3.5 = 6.
        numJellys += (int)(_difficulty * 7);
        _jellys = new JellyFish[numJellys];
    }

    public override void dispose()
    {
        if (animation != null)
        {
            // The win branch tweens animation.pos for a while. Stopping that tween first keeps it
            // from outliving the game.
            World.tween.stop(animation.pos);
        }
        base.dispose();
        _shadow = null;
        _bg = null;
        for (int i = 0; i < _jellys.Length; ++i)
        {
            _jellys[i] = null;
        }
        _jellys = null;
        _jellyGroup = null;

        // Stops the looping calm clips started in onInit and the sting clips from the lose branch,
        // in case teardown happens while they still play.
        RalnoTec.instance.sound.stopClip("JE_001_CALM_1_EN");
        RalnoTec.instance.sound.stopClip("JE_001_CALM_2_EN");
        RalnoTec.instance.sound.stopClip("JE_001_CALM_3_EN");
        RalnoTec.instance.sound.stopClip("JE_001_CALM_4_EN");
        RalnoTec.instance.sound.stopClip("JE_001_STING_1_EN");
        RalnoTec.instance.sound.stopClip("JE_001_STING_2_EN");
        RalnoTec.instance.sound.stopClip("JE_001_STING_3_EN");
        RalnoTec.instance.sound.stopClip("JE_001_STING_4_EN");
        RalnoTec.instance.sound.stopClip("JE_001_STING_5_EN");
    }

    public override void onInit()
    {
        _bg = addElement(new Element("asset", "055_background_play_lose"));
        // The win background in _onTransition uses the same two factors, so swapping backgrounds
        // keeps the size.
        _bg.renderable.scaleX *= 0.66748047f;
        _bg.renderable.scaleY *= 0.375f;
        _bg.sortingLayerName = "Background";

        animation = new AnimatedElement("asset", "055_DontTouchJelly", "x", -ConstantsApp.VIEW_W / 2f, "y", ConstantsApp.VIEW_H / 2f, "scale", 0.4f);
        animation.sortingLayerName = "Midground 4";

        // Entering Idle schedules the first timer, which leads to GetNet.
        SetStateDontTouch(StateDontTouch.Idle);

        for (int i = 0; i < _jellys.Length; ++i)
        {
            // The first jelly sits at a fixed spot and scale, the same ones used for the zap jelly
            // on a loss. The others get a random scale and position.
            if (i == 0)
            {
                _jellys[i] = addElement(new JellyFish("asset", "055_DontTouchJelly", "x", 0.5f, "y", -0.2f, "scale", 0.5f));
            }
            else
            {
                _jellys[i] = addElement(new JellyFish("asset", "055_DontTouchJelly", "scale", WMUtils.getRandom(0.2f, 0.5f), "x", WMUtils.getRandom(1f, ConstantsApp.VIEW_W - 0.8f), "y", WMUtils.getRandom(-1.5f, 0f)));
            }
            _jellys[i].sortingLayerName = "Midground 5";
            _jellys[i].animate("Jelly_Play", 0, WMUtils.getRandom(0f, 0.9f));
        }

        // The game counts as won unless onEvent clears this flag.
        RalnoTec.instance.setBool("bool_game_win", true);

        RalnoTec.instance.sound.playClip("JE_001_CALM_1_EN", 1f, true, true);
        RalnoTec.instance.sound.playClip("JE_001_CALM_2_EN", 1f, true, true);
        RalnoTec.instance.sound.playClip("JE_001_CALM_3_EN", 1f, true, true);
        RalnoTec.instance.sound.playClip("JE_001_CALM_4_EN", 1f, true, true);

        base.onInit();
    }

    public override void onUpdate(float dt)
    {
        // Written on every update, not only once at init.
        RalnoTec.instance.setObject("object_game_info", new string[] { "game #055" });

        switch (_stateGame)
        {
            case StateGame.Play:
                switch (_stateDontTouch)
                {
                    case StateDontTouch.Idle:
                        break;

                    case StateDontTouch.IdleNet:
                        break;
                }
                break;
        }

        base.onUpdate(dt);
    }

    public override bool onFinish(bool won)
    {
        // Requests the transition for a win and a loss alike, before base.onFinish runs.
        _doTransition = true;
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {
        // The outcome arrives as the first parameter and is converted to a bool.
        bool won = System.Convert.ToBoolean(pParams[0]);

        animation.speed = 1f;

        // delete all the jellys
        foreach (AnimatedElement jelly in _jellys)
        {
            // Every jelly is marked for deletion, including the fixed first one. On a loss, a
            // single new JellyFish replaces them at the first jelly's spot.
            jelly.doDelete = true;
        }

        // The calm loops stop in both branches. The win branch restarts them without the fourth
        // argument.
        RalnoTec.instance.sound.stopClip("JE_001_CALM_1_EN");
        RalnoTec.instance.sound.stopClip("JE_001_CALM_2_EN");
        RalnoTec.instance.sound.stopClip("JE_001_CALM_3_EN");
        RalnoTec.instance.sound.stopClip("JE_001_CALM_4_EN");

        if (!won)
        {
            // Zap also creates the _shadow that the later Ashes state resizes.
            SetStateDontTouch(StateDontTouch.Zap);

            _jellyGroup = addElement(new JellyFish("asset", "055_DontTouchJelly", "x", 0.5f, "y", -0.2f, "scale", 0.5f));
            _jellyGroup.animate("Jelly_zap");
            // Triples the zap jelly's shadow. See scaleShadow for how both axes end up equal.
            _jellyGroup.scaleShadow(3);

            RalnoTec.instance.sound.playClip("JE_001_STING_1_EN", 0.8f);
            RalnoTec.instance.sound.playClip("JE_001_STING_2_EN", 0.8f);
            RalnoTec.instance.sound.playClip("JE_001_STING_3_EN", 0.8f);
            RalnoTec.instance.sound.playClip("JE_001_STING_4_EN", 0.8f);
            RalnoTec.instance.sound.playClip("JE_001_STING_5_EN", 0.8f);

            // Picks one of the numbered SB_097 voice clips at random.
            int randSB = WMUtils.getRandom(1, 12);
            RalnoTec.instance.sound.playClip("SB_097_" + randSB + "_EN");       //SB EN
        }
        else
        {
            _bg.doDelete = true;

            _bg = addElement(new Element("asset", "055_background_win"));
            _bg.renderable.scaleX *= 0.66748047f;
            _bg.renderable.scaleY *= 0.375f;
            _bg.sortingLayerName = "Background";

            RalnoTec.instance.sound.playClip("JE_001_CALM_1_EN", 1f, true);
            RalnoTec.instance.sound.playClip("JE_001_CALM_2_EN", 1f, true);
            RalnoTec.instance.sound.playClip("JE_001_CALM_3_EN", 1f, true);
            RalnoTec.instance.sound.playClip("JE_001_CALM_4_EN", 1f, true);

            _play("SB_Win", 0, 0);
            // Puts the main animation at x = −5, then tweens x to 10. The duration 5 is multiplied
            // by Time.timeScale, so at a timeScale of 2 it becomes 10.
            animation.pos.x = -5f;
            animation.pos.y = 0;

            World.tween.tween(animation.pos, 5f * Time.timeScale, WMTweener.tweenDict("x", 10f), true);
        }

        RalnoTec.instance.sound.playClip(won ? "fanfare_winnerv2" : "spongebob_wumboware_glassbreaking", 0.4f);

        base._onTransition(pParams);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Input is ignored entirely while paused, so it cannot lose the game.
        if (Main.isPaused)
        {
            return;
        }

        switch (pInput)
        {
            case INPUT_TYPE.INPUT_MOUSE:
                switch (pPhase)
                {
                    case INPUT_PHASE.DOWN:
                    case INPUT_PHASE.MOVE:
                        // Converts the pointer to world space at the root transform's depth, so it
                        // can be compared in VIEW_W/VIEW_H units.
                        Vector3 vec = ViewManager.instance.worldCamera.screenToWorldPoint(pPointer.currentPos.x, pPointer.currentPos.y, _rootTransform.position.z);

                        // The exempt box is 2 units wide and 2 tall, centred on (0.85·VIEW_W,
                        // −0.75·VIEW_H). For example, with VIEW_W 10 its x range is 7.5 to 9.5.
                        // Presses or drags inside it return without losing.
                        if (vec.x > ConstantsApp.VIEW_W * 0.85f - 1f && vec.x < ConstantsApp.VIEW_W * 0.85f + 1f &&
                            vec.y < -ConstantsApp.VIEW_H * 0.75f + 1f && vec.y > -ConstantsApp.VIEW_H * 0.75f - 1f)
                        {
                            return;
                        }

                        // Any other press or drag clears the win flag before Finish, so the result
                        // is a loss.
                        RalnoTec.instance.setBool("bool_game_win", false);
                        Finish();
                        RalnoTec.instance.sound.playClip("spongebob_wumboware_fart", 1f, true);
                        break;
                }
                break;
        }
    }

    public override void onAnimationEvent()
    {
        switch (_clip)
        {
            case "SB_Win":
                // Post-increment means the check sees 0, 1, 2, 3, so endAnimComplete is set on the
                // fourth SB_Win event.
                if (loseLoop++ > 2)
                {
                    endAnimComplete = true;
                }
                break;
            // Lose chain: each clip's event advances to the next state, from Zap to Ashes to
            // AshesIdle.
            case "SB_zap_loop":
                SetStateDontTouch(StateDontTouch.Ashes);
                break;
            case "SB_ashes":
                SetStateDontTouch(StateDontTouch.AshesIdle);
                break;
            case "SB_ashes_blink":
                // Ends on the second SB_ashes_blink event, since a check value of 0 fails and 1
                // passes.
                if (loseLoop++ > 0)
                {
                    endAnimComplete = true;
                }
                break;
            // The end of GetNet or of either net action returns to IdleNet. IdleNet schedules the
            // next random action, which closes the play loop.
            case "SB_Play_02":
            case "SB_Play_04":
            case "SB_Play_05":
                SetStateDontTouch(StateDontTouch.IdleNet);
                break;
        }
    }

    private void SetStateDontTouch(StateDontTouch pState)
    {
        _stateDontTouch = pState;

        switch (_stateDontTouch)
        {
            case StateDontTouch.Idle:
                _play("SB_Play_01", 0, 0);
                animation.speed = 1f;

                // After a random delay between 0.1 and 0.4, PlayGetNet switches to GetNet. That
                // clip's event then leads to IdleNet.
                World.tween.timer(WMUtils.getRandom(0.1f, 0.4f), 0).onComplete(PlayGetNet);
                break;

            case StateDontTouch.GetNet:
                _play("SB_Play_02", 0, 0);
                animation.speed = 1f;
                break;

            case StateDontTouch.IdleNet:
                _play("SB_Play_03", 0, 0);
                animation.speed = 1f;

                World.tween.timer(WMUtils.getRandom(0.1f, 0.4f), 0).onComplete(PlayNetAction);
                break;

            case StateDontTouch.ActionNet1:
                _play("SB_Play_04", 0, 0);
                animation.speed = 1f;
                break;

            case StateDontTouch.ActionNet2:
                _play("SB_Play_05", 0, 0);
                // ActionNet2 plays at three-quarter speed; the other play states use 1.
                animation.speed = 0.75f;
                break;

            case StateDontTouch.Zap:
                _play("SB_zap_loop", 0, 0);
                RalnoTec.instance.sound.playClip("jellyzap01", 1f, true);
                animation.speed = 1f;

                // Zap is the only state that creates _shadow. Ashes dereferences it, and Ashes is
                // only reached from Zap's clip event.
                _shadow = addElement(new Element("asset", "055_shadow", "x", -3.4f, "y", 3f, "scale", 0.7f));
                _shadow.sortingLayerName = "Midground 5";
                break;

            case StateDontTouch.Ashes:
                _play("SB_ashes", 0, 0);
                RalnoTec.instance.sound.playClip("pah", 1f, true);
                animation.speed = 1f;
                _shadow.renderable.scaleX = 1.25f;
                _shadow.renderable.scaleY = 1.3f;
                animation.pos.y = 2.5f;
                break;

            case StateDontTouch.AshesIdle:
                _play("SB_ashes_blink", 0, 0);
                // The blink clip runs at double speed, so the two events needed to finish arrive
                // sooner.
                animation.speed = 2f;
                break;
        }
    }

    private void PlayGetNet(params object[] pParams)
    {
        // A timer started during play can fire after the game has finished. Returning here keeps
        // it from restarting the idle loop over the end animation.
        if (_stateGame == StateGame.Finished) return;

        SetStateDontTouch(StateDontTouch.GetNet);
    }

    private void PlayNetAction(params object[] pParams)
    {
        if (_stateGame == StateGame.Finished) return;

        // Two-way random choice: 0 picks ActionNet1 and 1 picks ActionNet2.
        int rand = World.random.Next(2);
        switch (rand)
        {
            case 0:
                SetStateDontTouch(StateDontTouch.ActionNet1);
                break;

            case 1:
                SetStateDontTouch(StateDontTouch.ActionNet2);
                break;
        }
    }

    /// <summary>
    /// A jellyfish sprite that carries its own shadow as a child element.
    /// </summary>
    class JellyFish : AnimatedElement
    {
        private Element _shadow;

        public JellyFish(params object[] pParams) : base(pParams)
        {
            // The shadow's y offset is divided by the jelly's scaleX, so a jelly at scale 0.5 gets
            // a y of 6.
            _shadow = addElement(new Element("asset", "055_shadow", "y", 3f / renderable.scaleX, "scale", 0.7f));
        }

        public override void dispose()
        {
            base.dispose();
        }

        public void scaleShadow(float pScale)
        {
            // Chained assignment: scaleY is multiplied first, and the result also becomes scaleX,
            // discarding scaleX's old value. With scaleY 0.7 and pScale 3, both end at 2.1.
            _shadow.renderable.scaleX = _shadow.renderable.scaleY *= pScale;
        }
    }
}
