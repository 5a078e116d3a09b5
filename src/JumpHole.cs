/*
 * Runs a timing round in which a runner crosses the screen back and forth and must be tapped to
 * jump a central hole enough times before falling in. onUpdate moves the runner by velocity in the
 * Running and JumpReady states and wraps it at the edges. onEvent turns a tap into one of three
 * jump states, and SetSBState starts the matching tweens, whose completion is handled by
 * _doJumpComplete. The win flag is set true in onInit and cleared only when the runner reaches the
 * hole, so Finish from either path reports the outcome. _onTransition then starts a chain of tween
 * timers, sound callbacks and animation events that ends by setting endAnimComplete.
 */
using System;
using UnityEngine;

public class JumpHole : Game
{
    /// <summary>
    /// onUpdate moves the runner by velocity only in Running and JumpReady, so during the jump
    /// states the tweens alone place it.
    /// </summary>
    private enum JumpState
    {
        None,
        Running,
        Falling,
        Winning,
        EarlyJump,
        JumpAfterHole,
        PerfectJump,
        JumpReady
    }

    private WMTweener _tweener;

    /// <summary>
    /// Steps animation-event sequences: it alternates the two footstep sounds and walks through the
    /// win sequence.
    /// </summary>
    private int _counter;

    /// <summary>
    /// Perfect jumps so far, counted at takeoff and compared against the target in _doJumpComplete.
    /// </summary>
    private int numJumps;

    private int soundNum;

    private bool _hasLog = true;

    private bool _moveRight;

    /// <summary>
    /// Set after a perfect jump and cleared at each edge wrap. While it is set the runner cannot
    /// enter JumpReady, and a tap far from the hole becomes JumpAfterHole.
    /// </summary>
    private bool _pastTheHole;

    private Element _bg;

    private AnimatedElement _holeBack;

    private AnimatedElement _holeFront;

    private AnimatedElement _krabbyPatty;

    private AnimatedElement _loseLeaves;

    private AnimatedElement _patrick;

    private AnimatedElement _loseLogOnFire;

    private AnimatedElement _shadow;

    private AnimatedElement _smoke;

    private float _endTimer;

    private string _sbLine = "SB_035_EN";

    /// <summary>
    /// Its sign follows the running direction and flips together with _moveRight at each wrap; its
    /// magnitude is the x distance of an early jump.
    /// </summary>
    private float jumpDir;

    /// <summary>
    /// Used as a speed, not a time: it is the runner's x velocity in Running, and 1.3 times its
    /// velocity in JumpReady.
    /// </summary>
    private float _runTime;

    private JumpHole.JumpState playState;

    public JumpHole()
    {
        this.numJumps = 0;
        // Starts positive because the runner first moves right; for example, difficulty 0.2 gives
        // 1.2, so an early jump covers 1.2 units.
        this.jumpDir = 1f + this._difficulty;
        this.soundNum = 1;
        this._moveRight = true;
        this._pastTheHole = false;
        this._tweener = new WMTweener();
    }

    public override void dispose()
    {
        RalnoTec.instance.sound.stopClip("torch_dungeon02");
        this._tweener.dispose();
        base.dispose();
        this._shadow = null;
        this._holeBack = null;
        this._holeFront = null;
        this._krabbyPatty = null;
        this._loseLeaves = null;
        this._patrick = null;
        this._smoke = null;
        this._bg = null;
    }

    public override void onInit()
    {
        this._bg = this.addElement<Element>(new Element(new object[]
			{
				"asset",
				"005_BG_play_lose",
				"scaleX",
				0.7f,
				"scaleY",
				0.4f,
				"z",
				0f
			}));
        this._bg.sortingLayerName = "Background";
        this._holeBack = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				0f,
				"y",
				1.9f
			}));
        this._holeBack.sortingLayerName = "Midground 5";
        this._holeBack.animate("holeback", 0, 0f);
        this._holeFront = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				0f,
				"y",
				1.9f
			}));
        this._holeFront.sortingLayerName = "Midground 1";
        this._holeFront.animate("holeFront", 0, 0f);
        this.animation = new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				-ConstantsApp.VIEW_W,
				"y",
				1.7f
			});
        // Builds "Running w/log" with the log or "Running w/o log" without it; onAnimationEvent
        // plays footstep sounds only for the first name.
        this._play("Running w/" + (this._hasLog ? string.Empty : "o ") + "log", 0, 0f);
        this.animation.sortingLayerName = "Midground 3";
        this._shadow = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				-ConstantsApp.VIEW_W,
				"y",
				1.7f
			}));
        this._shadow.animate("SHADOW", 0, 0f);
        this._shadow.sortingLayerName = "Midground 4";
        this._loseLeaves = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				0f,
				"y",
				1.9f
			}));
        this._loseLeaves.sortingLayerName = "Foreground";
        this._loseLeaves.speed = 0f;
        this._loseLeaves.animate("Lose_Leaves", 0, 0f);
        // The outcome defaults to a win; onUpdate clears it only when the runner reaches the hole
        // while in JumpReady.
        RalnoTec.instance.setBool("bool_game_win", true);
        this._krabbyPatty = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				0f,
				"y",
				1.9f,
				"z",
				1
			}));
        // Shifted 100 units right to keep it out of view; _onTransition moves it back on a win.
        this._krabbyPatty.pos.x = this._krabbyPatty.pos.x + 100f;
        this._krabbyPatty.animate("Patrick Win", 0, 0f);
        this._krabbyPatty.sortingLayerName = "Midground 1";
        this._loseLogOnFire = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				0f,
				"y",
				1.7f
			}));
        this._loseLogOnFire.sortingLayerName = "Midground 2";
        this._loseLogOnFire.renderable.visible = false;
        this._patrick = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				ConstantsApp.VIEW_W + 3f,
				"y",
				1.9f
			}));
        this._patrick.animate("Patrick", 0, 0f);
        this._patrick.sortingLayerName = "Midground 3";
        this._patrick.renderable.rotationZ = -40f;
        this._smoke = this.addElement<AnimatedElement>(new AnimatedElement(new object[]
			{
				"asset",
				"005_JumpHole",
				"x",
				-0.1f,
				"y",
				1.9f
			}));
        this._smoke.sortingLayerName = "Midground 1";
        this._smoke.renderable.visible = false;
        // For example, difficulty 0.2 gives a running speed of 2 + 1 = 3 units per second.
        this._runTime = 2f + this._difficulty * 5f;
        RalnoTec.instance.sound.playClip("torch_dungeon02", 0.8f, true, true, false, 1f);
        // Must come after _runTime is set, or Running would get a zero velocity.
        this.SetSBState(JumpHole.JumpState.Running);
        base.onInit();
    }

    public override void onUpdate(float dt)
    {
        RalnoTec.instance.setObject("object_game_info", new string[]
			{
				"game #005"
			});
        switch (this._stateGame)
        {
            case Game.StateGame.Play:
                this._tweener.update(dt);
                // The shadow follows the runner every frame, including during jump tweens.
                this._shadow.pos.x = this.animation.pos.x;
                switch (this.playState)
                {
                    case JumpHole.JumpState.Running:
                        // Once the runner is more than one unit past either edge, it is pinned to
                        // the edge it crossed and the sprite is mirrored. Velocity and jumpDir are
                        // reversed, and clearing _pastTheHole rearms the hole for the return pass.
                        if (this.animation.pos.x > ConstantsApp.VIEW_W + 1f || this.animation.pos.x < -ConstantsApp.VIEW_W - 1f)
                        {
                            this.animation.pos.x = (this._moveRight ? (ConstantsApp.VIEW_W + 1f) : (-ConstantsApp.VIEW_W - 1f));
                            this.animation.renderable.scaleX *= -1f;
                            this.animation.velocity.x *= -1f;
                            this._moveRight = !this._moveRight;
                            this._pastTheHole = false;
                            this.jumpDir *= -1f;
                        }
                        else
                        {
                            // Enters JumpReady once the runner is within 2 units of the centre on
                            // its approach side and has not yet cleared the hole on this pass.
                            if ((this.animation.pos.x >= -2f && this._moveRight && !this._pastTheHole) || (this.animation.pos.x <= 2f && !this._moveRight && !this._pastTheHole))
                            {
                                this.SetSBState(JumpHole.JumpState.JumpReady);
                            }
                        }
                        this.animation.updatePosFromVelocity(dt);
                        break;
                    case JumpHole.JumpState.JumpReady:
                        // Reaching the last unit before the centre on the approach side ends the
                        // round as a loss. Moving right, the tap must therefore come while x is in
                        // [-2, -1]; at difficulty 0.2 the JumpReady speed is 3 / 1.3 ≈ 2.31, which
                        // leaves about 0.43 s.
                        if ((this.animation.pos.x > -1f && this.animation.pos.x < 0f && this._moveRight) || (this.animation.pos.x < 1f && this.animation.pos.x > 0f && !this._moveRight))
                        {
                            RalnoTec.instance.setBool("bool_game_win", false);
                            this.Finish();
                        }
                        this.animation.updatePosFromVelocity(dt);
                        break;
                    default:
                        break;
                }
                break;
            case Game.StateGame.Finished:
                this._tweener.update(dt);
                // While falling, the shadow stays next to the _patrick element, where SetSBState
                // placed it.
                if (this._shadow != null && !this.playState.Equals(JumpHole.JumpState.Falling))
                {
                    this._shadow.pos.x = this.animation.pos.x;
                }
                // Only the win path sets this timer (4 s); on a loss, endAnimComplete is set by
                // the FinishGame callback instead.
                if (this._endTimer > 0f)
                {
                    this._endTimer -= dt;
                    if (this._endTimer <= 0f)
                    {
                        RalnoTec.instance.sound.stopClip("torch_dungeon02");
                        this.endAnimComplete = true;
                    }
                }
                break;
        }
        base.onUpdate(dt);
    }

    /// <summary>
    /// Called when the win run-in tween arrives; resetting _counter makes onAnimationEvent step the
    /// New Win SB sequence from its first event.
    /// </summary>
    private void _litFire(params object[] pParams)
    {
        this._play("New Win SB", 0, 0.51f);
        this._counter = 0;
    }

    public override bool onFinish(bool won)
    {
        if (won)
        {
            this._doTransition = true;
        }
        return base.onFinish(won);
    }

    protected override void _onTransition(params object[] pParams)
    {
        // pParams[0] carries the outcome.
        bool won = Convert.ToBoolean(pParams[0]);
        // Stops any jump or Winning tweens so they do not keep moving the runner during the end
        // sequence.
        this._tweener.stopAllTweens();
        if (won)
        {
            this._endTimer = 4f;
            this._bg.doDelete = true;
            this._bg = this.addElement<Element>(new Element(new object[]
				{
					"asset",
					"005_BG_win",
					"scaleX",
					0.7f,
					"scaleY",
					0.4f,
					"z",
					0f
				}));
            this._bg.sortingLayerName = "Background";
            this._loseLeaves.doDelete = true;
            this._patrick.doDelete = true;
            // Restarts the runner just off the edge it is moving away from; moving right, it
            // starts at -(VIEW_W + 2).
            this.animation.pos.x = (float)((this._moveRight ? -1 : 1) * (ConstantsApp.VIEW_W + 2f));
            this.animation.pos.y = 1.7f;
            this._play("Running w/" + (this._hasLog ? string.Empty : "o ") + "log", 0, 0f);
            // Moving right, jumpDir is positive, so this equals 0.2 * (VIEW_W - 0.5); if VIEW_W
            // were 5 it would be 0.9 s. The tween below uses it as the run-in duration to ∓1.8.
            this._runTime = 0.2f * (-2.5f - this.animation.pos.x * Mathf.Sign(this.jumpDir));
            // The thud sound fires 0.75 s before the run-in ends.
            this._tweener.timer(this._runTime - 0.75f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this._onMakeThud), new object[0]);
            this._tweener.tween(this.animation.pos, this._runTime, WMTweener.tweenDict(new object[]
				{
					"x",
					(float)((this._moveRight ? -1 : 1) * 1.8f)
				}), true, "linear", 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(this._litFire), new object[0]);
            this._holeBack.doDelete = true;
            this._holeFront.doDelete = true;
            // Undoes the +100 offset from onInit so this element comes into view for the win.
            this._krabbyPatty.pos.x = this._krabbyPatty.pos.x - 100f;
        }
        else
        {
            // Falling snaps the runner to the hole and plays Lose_SB, whose animation event starts
            // the lose sequence.
            this.SetSBState(JumpHole.JumpState.Falling);
            this._loseLeaves.speed = 1f;
            RalnoTec.instance.sound.stopClip("torch_dungeon02");
        }
        base._onTransition(pParams);
    }

    private void _onMakeThud(params object[] pParams)
    {
        RalnoTec.instance.sound.playClip("sbmg_ungah_firev1", 0.6f, true, false, false, 1f);
    }

    public override void onEvent(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (this.isFinished())
        {
            return;
        }
        if (!pInput.Equals(INPUT_TYPE.INPUT_MOUSE) || !pPhase.Equals(INPUT_PHASE.DOWN))
        {
            return;
        }
        if (this.playState.Equals(JumpHole.JumpState.Running) || this.playState.Equals(JumpHole.JumpState.JumpReady))
        {
            RalnoTec.instance.sound.playClip("sbmg_ungah_jumpv1", 0.7f, true, false, false, 1f);
            // A tap more than 2 units from the centre after the hole was already cleared on this
            // pass.
            if ((this.animation.pos.x < -2f || this.animation.pos.x > 2f) && this._pastTheHole)
            {
                this.SetSBState(JumpHole.JumpState.JumpAfterHole);
                return;
            }
            // A tap more than 2 units out before clearing the hole: the runner jumps forward by
            // jumpDir and then resumes running.
            if (this.animation.pos.x < -2f || this.animation.pos.x > 2f)
            {
                this.SetSBState(JumpHole.JumpState.EarlyJump);
                return;
            }
            // Reached only with x in [-2, 2]. A tap here jumps the hole unless it was already
            // cleared on this pass, in which case only the sound above plays.
            if (this.animation.pos.x > -2f || this.animation.pos.x < 2f)
            {
                if (!this._pastTheHole)
                {
                    this.SetSBState(JumpHole.JumpState.PerfectJump);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Runs when a jump's horizontal tween ends and restarts the running clip.
    /// </summary>
    private void _doJumpComplete(params object[] pParams)
    {
        this._play("Running w/" + (this._hasLog ? string.Empty : "o ") + "log", 0, 0f);
        if (this.playState.Equals(JumpHole.JumpState.EarlyJump) || this.playState.Equals(JumpHole.JumpState.JumpAfterHole))
        {
            this.SetSBState(JumpHole.JumpState.Running);
            return;
        }
        if (this.playState.Equals(JumpHole.JumpState.PerfectJump))
        {
            this._pastTheHole = true;
            // The target is 1 + floor(difficulty * 5) perfect jumps: difficulty 0 needs 1, 0.3
            // needs 2 and 0.6 needs 4.
            if ((float)this.numJumps >= 1f + Mathf.Floor(this._difficulty * 5f))
            {
                this.SetSBState(JumpHole.JumpState.Winning);
                return;
            }
            this.SetSBState(JumpHole.JumpState.Running);
        }
    }

    private void _doWin(params object[] pParams)
    {
        this.Finish();
    }

    /// <summary>
    /// Slides _patrick 2.5 units left and the shadow to 3.25 left of _patrick's start, keeping the
    /// 0.75 offset set in the Falling state. Both targets read _patrick.pos.x before its tween
    /// moves it.
    /// </summary>
    private void _onSmokeClear(params object[] pParams)
    {
        this._tweener.tween(this._patrick.pos, 0.5f, WMTweener.tweenDict(new object[]
			{
				"x",
				this._patrick.pos.x - 2.5f
			}), true, "easeIn", 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(this.PatSpeak), new object[0]);
        this._tweener.tween(this._shadow.pos, 0.5f, WMTweener.tweenDict(new object[]
			{
				"x",
				this._patrick.pos.x - 3.25f
			}), true, "easeIn", 0f, "def");
    }

    /// <summary>
    /// Continues the lose chain: this plays a line, PrepSBTalk waits 0.6 s, SbHowl plays another
    /// line, and FinishGame marks the end.
    /// </summary>
    private void PatSpeak(params object[] pParams)
    {
        RalnoTec.instance.sound.playClip("PA_029_EN", 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(this.PrepSBTalk), new object[0]);
        this._patrick.animate("Flap_Patrick_Lose", 0, 0f);
    }

    private void PrepSBTalk(params object[] pParams)
    {
        this._tweener.timer(0.6f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this.SbHowl), new object[0]);
        this._patrick.animate("New_Patrick_Look at player", 0, 0f);
    }

    private void SbHowl(params object[] pParams)
    {
        RalnoTec.instance.sound.playClip("SB_035_EN", 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(this.FinishGame), new object[0]);
    }

    private void FinishGame(params object[] pParams)
    {
        this.endAnimComplete = true;
    }

    /// <summary>
    /// Stores the state and starts its effects; the jump states schedule _doJumpComplete and
    /// Winning schedules _doWin.
    /// </summary>
    private void SetSBState(JumpHole.JumpState jState)
    {
        this.playState = jState;
        switch (this.playState)
        {
            case JumpHole.JumpState.Running:
                // The velocity sign follows jumpDir, so it always matches the current direction.
                this.animation.velocity.x = this._runTime * Mathf.Sign(this.jumpDir);
                break;
            case JumpHole.JumpState.Falling:
                // Places the runner over the hole; it also sets z to 1 and resumes the clip speed.
                this.animation.pos.x = 0f;
                this.animation.pos.y = 1.9f;
                this.animation.pos.z = 1f;
                this.animation.speed = 1f;
                this._play("Lose_SB", 0, 0f);
                this._shadow.pos.x = this._patrick.pos.x - 0.75f;
                this._shadow.pos.y = 2.25f;
                this._shadow.renderable.scaleX = 1.6f;
                break;
            case JumpHole.JumpState.Winning:
                // Runs off the far edge in 1.5 - 0.8 * difficulty s (1.1 s at 0.5). It then calls
                // _doWin, whose Finish sees the win flag still set.
                this._tweener.tween(this.animation.pos, 1.5f - this._difficulty * 0.8f, WMTweener.tweenDict(new object[]
					{
						"x",
						this._moveRight ? ((float)ConstantsApp.VIEW_W + 2f) : ((float)(-(float)ConstantsApp.VIEW_W) - 2f)
					}), true, string.Empty, 0f, "def").onComplete(new WMTweenDef.TweenCompleteDelegate(this._doWin), new object[0]);
                this._tweener.tween(this._shadow.pos, 1.5f - this._difficulty * 0.8f, WMTweener.tweenDict(new object[]
					{
						"x",
						this._moveRight ? ((float)ConstantsApp.VIEW_W + 2f) : ((float)(-(float)ConstantsApp.VIEW_W) - 2f)
					}), true, string.Empty, 0f, "def");
                break;
            case JumpHole.JumpState.EarlyJump:
                this._play("Flap_Ohoh_jumping w/log", 0, 0f);
                RalnoTec.instance.sound.stopClip(this._sbLine);
                // Stops the previous line before playing a randomly numbered SB_037_EN_ clip, so
                // two lines do not overlap.
                this.soundNum = WMUtils.getRandom(1, 4);
                this._sbLine = "SB_037_EN_" + this.soundNum;
                RalnoTec.instance.sound.playClip(this._sbLine, 1f, true, false, false, 1f);
                // The y and shadow-scale tweens come in out-and-back pairs, each part lasting 0.4
                // / (difficulty + 1) s, against 0.8 / (difficulty + 1) s for x. Difficulty 0.25
                // gives 0.32 s and 0.64 s.
                this._tweener.tween(this.animation.pos, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"y",
						this.animation.pos.y - 1f
					}), true, "easeOut", 0f, "y");
                this._tweener.tween(this.animation.pos, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"y",
						this.animation.pos.y
					}), false, "easeIn", 0f, "y");
                this._tweener.tween(this._shadow.renderable, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"scaleX",
						0.7f
					}), true, "easeOut", 0f, "y");
                this._tweener.tween(this._shadow.renderable, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"scaleX",
						1f
					}), false, "easeIn", 0f, "y");
                this._tweener.tween(this._shadow.pos, 0.8f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"x",
						this._shadow.pos.x + this.jumpDir
					}), true, string.Empty, 0f, "x");
                // Moves forward by jumpDir; its completion sends the runner back to Running.
                this._tweener.tween(this.animation.pos, 0.8f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"x",
						this.animation.pos.x + this.jumpDir
					}), true, string.Empty, 0f, "x").onComplete(new WMTweenDef.TweenCompleteDelegate(this._doJumpComplete), new object[0]);
                break;
            case JumpHole.JumpState.JumpAfterHole:
                this._play("Flap_Ohoh_jumping w/log", 0, 0f);
                RalnoTec.instance.sound.stopClip(this._sbLine);
                this.soundNum = WMUtils.getRandom(1, 4);
                this._sbLine = "SB_037_EN_" + this.soundNum;
                RalnoTec.instance.sound.playClip(this._sbLine, 1f, true, false, false, 1f);
                this._tweener.tween(this.animation.pos, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"y",
						this.animation.pos.y - 1f
					}), true, "easeOut", 0f, "y");
                this._tweener.tween(this.animation.pos, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"y",
						this.animation.pos.y
					}), false, "easeIn", 0f, "y");
                this._tweener.tween(this._shadow.renderable, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"scaleX",
						0.7f
					}), true, "easeOut", 0f, "y");
                this._tweener.tween(this._shadow.renderable, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"scaleX",
						1f
					}), false, "easeIn", 0f, "y");
                // The distance is difficulty * 4 clamped to [1, 3], in the running direction:
                // difficulty 0.5 gives 2 units and 0.1 gives 1.
                this._tweener.tween(this._shadow.pos, 0.8f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"x",
						this._shadow.pos.x + Mathf.Sign(this.jumpDir) * Mathf.Clamp(this._difficulty * 4f, 1f, 3f)
					}), true, string.Empty, 0f, "x");
                this._tweener.tween(this.animation.pos, 0.8f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"x",
						this.animation.pos.x + Mathf.Sign(this.jumpDir) * Mathf.Clamp(this._difficulty * 4f, 1f, 3f)
					}), true, string.Empty, 0f, "x").onComplete(new WMTweenDef.TweenCompleteDelegate(this._doJumpComplete), new object[0]);
                break;
            case JumpHole.JumpState.PerfectJump:
                this._play("Flap_FwuiFwui_jumping w/log", 0, 0f);
                RalnoTec.instance.sound.stopClip(this._sbLine);
                this._sbLine = "SB_034_EN";
                RalnoTec.instance.sound.playClip(this._sbLine, 1f, true, false, false, 1f);
                // Counted at takeoff; _doJumpComplete compares the count after landing.
                this.numJumps++;
                this._tweener.tween(this.animation.pos, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"y",
						this.animation.pos.y - 1f
					}), true, "easeOut", 0f, "y");
                this._tweener.tween(this.animation.pos, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"y",
						this.animation.pos.y
					}), false, "easeIn", 0f, "y");
                this._tweener.tween(this._shadow.renderable, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"scaleX",
						0.7f
					}), true, "easeOut", 0f, "y");
                this._tweener.tween(this._shadow.renderable, 0.4f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"scaleX",
						1f
					}), false, "easeIn", 0f, "y");
                // Mirrors x across the centre, so a jump from -1.5 lands at 1.5, past the hole.
                this._tweener.tween(this._shadow.pos, 0.8f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"x",
						-1f * this._shadow.pos.x
					}), true, string.Empty, 0f, "x");
                this._tweener.tween(this.animation.pos, 0.8f / (this._difficulty + 1f), WMTweener.tweenDict(new object[]
					{
						"x",
						-1f * this.animation.pos.x
					}), true, string.Empty, 0f, "x").onComplete(new WMTweenDef.TweenCompleteDelegate(this._doJumpComplete), new object[0]);
                break;
            case JumpHole.JumpState.JumpReady:
                // Slows the runner to 1/1.3 of its running speed near the hole.
                this.animation.velocity.x = this._runTime * Mathf.Sign(this.jumpDir) / 1.3f;
                break;
        }
    }

    private void stopFlapping(params object[] pParams)
    {
        // Keeps the current clip phase so the switch to Win_NewShadow does not jump.
        float normalizedTime = this.animation.currentAnimatorStateInfo.normalizedTime;
        this._counter = 0;
        this._play("Win_NewShadow", 0, normalizedTime);
    }

    public override void onAnimationEvent()
    {
        switch (this._clip)
        {
            case "Running w/log":
                // Alternates the two footstep sounds as _counter cycles 0, 1, 0, 1.
                switch (this._counter)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("sbmg_ungah_runningv1", 1f, true, false, false, 1f);
                        break;
                    case 1:
                        RalnoTec.instance.sound.playClip("sbmg_ungah_runningv2", 1f, true, false, false, 1f);
                        break;
                }
                this._counter++;
                if (this._counter > 1)
                {
                    this._counter = 0;
                }
                break;
            case "New Win SB":
                // The switch sees _counter before it is incremented. The first event starts the
                // fire animation; each later event shows and orients the burning log, switches the
                // runner clip and plays a line whose end calls stopFlapping.
                switch (this._counter++)
                {
                    case 0:
                        this._krabbyPatty.animate("NEW_fireWin", 0, 0f);
                        break;
                    default:
                        this._loseLogOnFire.renderable.visible = true;
                        this._loseLogOnFire.render();
                        // Faces the log in the runner's direction and places it at ∓1.8, where the
                        // run-in ended.
                        this._loseLogOnFire.renderable.scaleX *= (float)(this._moveRight ? 1 : -1);
                        this._loseLogOnFire.pos.x = (float)(this._moveRight ? -1 : 1) * 1.8f;
                        this._loseLogOnFire.animate("New Win SB_LOG ON FIRE", 0, 0f);
                        this._play("Flap_Win_Sb", 0, 0f);
                        RalnoTec.instance.sound.playClip("SB_033_EN", 1f, true, false, false, 1f).onComplete(new WMSoundClip.SoundOverDelegate(this.stopFlapping), new object[0]);
                        this._shadow.renderable.visible = false;
                        break;
                }
                break;
            case "Lose_SB":
                if (++this._animationEventCounter > 0) break; // once, on the clip's first end
                RalnoTec.instance.sound.stopClip(this._sbLine);
                this._sbLine = "SB_036_EN_3";
                RalnoTec.instance.sound.playClip(this._sbLine, 1f, true, false, false, 1f);
                this._smoke.renderable.visible = true;
                this._smoke.render();
                this._smoke.animate("Fall Poof", 0, 0f);
                this._tweener.timer(0.8f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(this._onSmokeClear), new object[0]);
                break;
            case "Win_NewShadow":
                // stopFlapping resets _counter, so the end is flagged on the fifth event, or
                // earlier by the 4 s timer in onUpdate.
                if (this._counter++ > 3)
                {
                    this.endAnimComplete = true;
                }
                break;
        }
    }
}
