/*
 * Drives three animated scene pieces by clip name. WumboziHorses plays its own clips and shows a
 * smoke child during its fanfare. WumboziLight switches between off, turn-on, flicker and static
 * clips, chosen by a light type passed at init. WumboziMagic runs two overlay children whose
 * completion callbacks play sounds and chain clips. Callers move each piece through its public Do
 * or Turn methods, and completion delegates then continue loops or count repeats. All sounds go
 * through RalnoTec.instance.sound.
 */
using System;
using UnityEngine;

/// <summary>
/// Each Do method starts one "Horses …" clip on this element and sets the smoke state; only
/// DoFanfare selects Smoke.
/// </summary>
public class WumboziHorses : AnimatedElement
{
    private WumboziHorses.StateHorses _state = StateHorses.None;
    private AnimatedElement _animationSmoke;

    #region Init
    public WumboziHorses(params object[] pParams) : base(pParams)
    {
        // The smoke overlay is a child element; the Idle state set below hides it from the start.
        _animationSmoke = addElement<AnimatedElement>(new AnimatedElement("id", "Smoke", "asset", "HorseAnimations"));

        // The completion delegate below turns the two start clips into their follow-up clips.
        addCompleteDelegate(_onAnimationEvent);

        SetState(WumboziHorses.StateHorses.Idle);
    }


    public override void dispose()
    {
        _animationSmoke = null;

        base.dispose();
    }


    protected override void _init(WMDictionary<string, object> pDict)
    {
        base._init(pDict);
    }
    #endregion



    #region States
    private enum StateHorses
    {
        None, Idle, Smoke,
    }
    private void SetState(WumboziHorses.StateHorses pState)
    {
        // Re-entering the current state does nothing. So a second DoFanfare while already in Smoke
        // replays the horse clip but neither the smoke clip nor the steam sound.
        if (_state == pState) return;

        switch (pState)
        {
            case WumboziHorses.StateHorses.Idle:
                // Idle hides the smoke by visibility only, while Smoke calls setActive(true) and
                // then restarts the smoke clip.
                _animationSmoke.renderable.visible = false;
                break;
            case WumboziHorses.StateHorses.Smoke:
                _animationSmoke.setActive(true);
                _animationSmoke.animate("Horses Fanfare_Smoke");

                //audio
                RalnoTec.instance.sound.playClip("spongebob_wumboware_18_steam");
                break;
        }
    }
    #endregion


    private void _onAnimationEvent()
    {
        // Only two clips chain when they finish: Game Over Start goes on to Game Over Idle, and
        // Score Tally Start to Score Tally Loop 1. The boss start clip, "Horses Game Over
        // Start_Boss", matches neither case, so it gets no follow-up.
        switch (currentClip)
        {
            case "Horses Game Over Start":
                animate("Horses Game Over Idle");
                break;
            case "Horses Score Tally Start":
                animate("Horses Score Tally Loop 1");
                break;
        }
    }

    public void DoIdle()
    {
        animate("Horses Idle");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoFanfare()
    {
        animate("Horses Fanfare");
        SetState(WumboziHorses.StateHorses.Smoke);
    }
    public void DoAward()
    {
        animate("Horses Award 1");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoAwardEnd()
    {
        animate("Horses Award End");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoLeverPull()
    {
        animate("Horses Lever Pull");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoShuffle()
    {
        animate("Horses Shuffle");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoPullOut()
    {
        animate("Horses Pull Out");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoIdleAniamtion(string animation)
    {
        // Adds the "Horses " prefix, so passing "Idle" plays "Horses Idle".
        animate("Horses " + animation);
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoGameOver(bool startWithIdle, bool isBoss)
    {
        // Worked names: (false, false) gives "Horses Game Over Start", (true, false) gives "Horses
        // Game Over Idle", (false, true) gives "Horses Game Over Start_Boss" and (true, true)
        // gives "Horses Game Over Idle Boss".
        string animationString = "Horses Game Over ";
        if(startWithIdle) { animationString += "Idle"; }
        else { animationString += "Start"; }

        if(isBoss)
        {
            if(startWithIdle) { animationString += " Boss"; }
            else { animationString += "_Boss"; }
        }
        animate(animationString);
        SetState(WumboziHorses.StateHorses.Idle);
    }

    public void DoTally()
    {
        animate("Horses Score Tally Start");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoTallyLoop1()
    {
        animate("Horses Score Tally Loop 1");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoTallyLoop2()
    {
        animate("Horses Score Tally Loop 2");
        SetState(WumboziHorses.StateHorses.Idle);
    }
    public void DoTallyEnd()
    {
        animate("Horses Score Tally End");
        SetState(WumboziHorses.StateHorses.Idle);
    }
}
/// <summary>
/// A coloured light that picks its clip names from its TypeWumboziLight and is deactivated whenever
/// it is off.
/// </summary>
public class WumboziLight : AnimatedElement
{
    #region Init
    public WumboziLight(params object[] pParams) : base(pParams)
    {
        // Starting in Off deactivates the element, so IsOn reports false until TurnOn or DoStatic.
        SetState(WumboziLight.StateLight.Off);

        sortingLayerName = "Midground 4";
    }


    public override void dispose()
    {
        base.dispose();
    }
    #endregion



    #region update
    public override void update(float dt)
    {
        base.update(dt);
    }
    #endregion


    public void TurnOn()
    {
        SetState(StateLight.TurnOn);
    }
    public void TurnOff()
    {
        SetState(StateLight.Off);
    }
    public void DoStatic()
    {
        SetState(StateLight.Static);
    }

    public bool IsOn()
    {
        // Every state except Off counts as on, including None, TurnOn, Flicker and Static.
        return !_state.Equals(StateLight.Off);
    }



    #region States
    private enum StateLight
    {
        None, TurnOn, Flicker, Static, Off,
    }

    private WumboziLight.StateLight _state = StateLight.None;
    private TypeWumboziLight _type;


    //init
    protected override void _init(WMDictionary<string, object> pDict)
    {
        // The "type" entry is cast straight to TypeWumboziLight, so it must hold that enum. It is
        // read before base._init; without it, _type keeps the enum's default value.
        if (pDict.ContainsKey("type")) SetType((TypeWumboziLight)pDict["type"]);

        base._init(pDict);
    }

    /// <summary>
    /// The type matters only later, when the Animate methods use it to choose clip names.
    /// </summary>
    private void SetType(TypeWumboziLight pType)
    {
        _type = pType;

        switch(_type)
        {
            case TypeWumboziLight.Blue:
                break;
            case TypeWumboziLight.Pink:
                break;
            case TypeWumboziLight.Yellow:
                break;
            case TypeWumboziLight.Wumbo:
                break;
        }
    }



    private void SetState(WumboziLight.StateLight pState)
    {

        // Off deactivates, while Static and TurnOn activate and then animate. Each of these stores
        // the new state, as does any value without its own case.
        switch (pState)
        {
            case StateLight.Off:
                _state = pState;
                setActive(false);
                break;
            case StateLight.Flicker:
                // Wumbo lights have no flicker clip, so Flicker is ignored for them and _state
                // stays what it was.
                if(!_type.Equals(TypeWumboziLight.Wumbo))
                {
                    _state = pState;
                    AnimateFlicker();
                }
                break;
            case StateLight.Static:
                _state = pState;
                setActive(true);
                AnimateStatic();
                break;
            case StateLight.TurnOn:
                _state = pState;
                setActive(true);
                AnimateTurnOn();
                break;
            default:
                _state = pState;
                break;
        }
    }
    #endregion


    #region animation
    private void AnimateTurnOn()
    {
        switch (_type)
        {
            case TypeWumboziLight.Blue:
                // Only the turn-on clips are started with the two extra zero arguments.
                animate("Light Blue _ Turn On", 0, 0);
                break;
            case TypeWumboziLight.Pink:
                animate("Light Pink _ Turn On", 0, 0);
                break;
            case TypeWumboziLight.Yellow:
                animate("Light Yellow _ Turn On", 0, 0);
                break;
            case TypeWumboziLight.Wumbo:
                animate("W light Turn On", 0, 0);
                break;
            default:
                break;
        }
    }
    private void AnimateStatic()
    {
        switch (_type)
        {
            case TypeWumboziLight.Blue:
                animate("Light Blue _ Static");
                break;
            case TypeWumboziLight.Pink:
                animate("Light Pink _ Static");
                break;
            case TypeWumboziLight.Yellow:
                animate("Light Yellow _ Static");
                break;
            case TypeWumboziLight.Wumbo:
                animate("W light Static");
                break;
            default:
                break;
        }
    }
    private void AnimateFlicker()
    {
        switch (_type)
        {
            case TypeWumboziLight.Blue:
                animate("Light Blue _ Flicker");
                break;
            case TypeWumboziLight.Pink:
                animate("Light Pink _ Flicker");
                break;
            case TypeWumboziLight.Yellow:
                animate("Light Yellow _ Flicker");
                break;
            default:
                break;
        }
    }
    #endregion
}
/// <summary>
/// Two overlay animations: the first carries the fanfare, award and shuffle clips, and the second
/// the machine and tally clips. Each overlay's completion callback plays sounds for its clip.
/// </summary>
public class WumboziMagic : Element
{
    private bool _isStory = false;
    /// <summary>
    /// Counts completions of the award or fanfare clip on the first overlay; -1 means none counted
    /// yet. Both sequences share this one counter.
    /// </summary>
    private int fanfareMagicNum = -1;
    private AnimatedElement _animationAwards1;
    private AnimatedElement _animationAwards2;


    #region Init
    public WumboziMagic(params object[] pParams) : base(pParams)
    {
        // Both overlays use the same id and asset and differ only in which clips and callbacks
        // they get.
        _animationAwards1 = addElement<AnimatedElement>(new AnimatedElement("id", "Magic Overlay", "asset", "Wumbo_Magic_Overlay"));
        _animationAwards1.addCompleteDelegate(OnAnimationAwardsEvent);

        _animationAwards2 = addElement<AnimatedElement>(new AnimatedElement("id", "Magic Overlay", "asset", "Wumbo_Magic_Overlay"));
        _animationAwards2.addCompleteDelegate(OnAnimationAwards2Event);

        SetState(WumboziMagic.StateMagic.Idle);
    }


    public override void dispose()
    {
        _animationAwards1 = null;
        _animationAwards2 = null;

        base.dispose();
    }


    protected override void _init(WMDictionary<string, object> pDict)
    {
        base._init(pDict);
    }
    #endregion



    #region States
    private enum StateMagic
    {
        None, Idle, Active,
    }

    private void SetState(WumboziMagic.StateMagic pState)
    {
        switch (pState)
        {
            case WumboziMagic.StateMagic.Idle:
                // Idle hides both overlays by visibility. The Do methods call setActive(true)
                // themselves before each animate.
                _animationAwards1.renderable.visible = false;
                _animationAwards2.renderable.visible = false;
                break;
            case WumboziMagic.StateMagic.Active:
                break;
        }
    }
    #endregion


    public void DoIdle()
    {
        SetState(WumboziMagic.StateMagic.Idle);
    }
    public void DoFanfare(bool story = false)
    {
        // Story mode leaves out the WB_109_EN clip at the end of the fanfare sweep.
        _isStory = story;
        SetState(WumboziMagic.StateMagic.Active);

        _animationAwards1.setActive(true);
        _animationAwards2.setActive(true);

        _animationAwards1.animate("Fanfare Magic");
        _animationAwards2.animate("Machine Magic");
    }
    public void DoAward()
    {
        _animationAwards1.setActive(true);
        _animationAwards1.animate("Award 1 Magic");
        // After this reset, the first completion of "Award 1 Magic" makes the count 0 and plays a
        // spark sound. The second makes it 1 and switches to "Award 2 Magic_Loop", which has no
        // case here.
        fanfareMagicNum = -1;
    }
    public void DoShuffle()
    {
        _animationAwards1.setActive(true);
        _animationAwards1.animate("Machine shuffle_Magic");
    }
    public void DoTally1()
    {
        _animationAwards2.setActive(true);
        _animationAwards2.animate("Machine Score Tally Loop_Magic 1");
    }
    
    public void DoTally2()
    {
        _animationAwards2.setActive(true);
        _animationAwards2.animate("Machine Score Tally Loop_Magic 2");
    }


    private void OnAnimationAwardsEvent()
    {
        switch (_animationAwards1.currentClip)
        {
            case "Award 1 Magic":
                fanfareMagicNum += 1;
                switch (fanfareMagicNum)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("electricity_sparking_bursts_09");
                        break;
                    case 1:
                        _animationAwards1.animate("Award 2 Magic_Loop");
                        break;
                }
                break;
            case "Fanfare Magic":
                fanfareMagicNum += 1;
                // DoFanfare does not reset the counter. Starting from -1, three completions play
                // the lower, normal and higher sweeps, then reset to -1 so the next fanfare
                // repeats the run. If an award left the counter at 1, the next fanfare completion
                // goes straight to 2.
                switch (fanfareMagicNum)
                {
                    case 0:
                        RalnoTec.instance.sound.playClip("sbmg_scoresweepv3_lower");
                        break;
                    case 1:
                        RalnoTec.instance.sound.playClip("sbmg_scoresweepv3");
                        break;
                    case 2:
                        RalnoTec.instance.sound.playClip("sbmg_scoresweepv3_higher");
                        if (!_isStory)
                        {
                            RalnoTec.instance.sound.playClip("WB_109_EN");
                        }
                        fanfareMagicNum = -1;
                        break;
                }
                break;
        }
    }
    private void OnAnimationAwards2Event()
    {
        // The second overlay plays one sound per completion of each machine or tally clip; the
        // second tally clip passes an extra 0.7f to playClip.
        switch(_animationAwards2.currentClip)
        {
            case "Machine Magic":
                RalnoTec.instance.sound.playClip("electricity_sparking_bursts_08");
                break;
            case "Machine Score Tally Loop_Magic 1":
                RalnoTec.instance.sound.playClip("sbmg_electricsparkv1");
                break;
            case "Machine Score Tally Loop_Magic 2":
                RalnoTec.instance.sound.playClip("sbmg_electricsparkv2", 0.7f);
                break;
        }
    }
}
