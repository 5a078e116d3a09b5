/*
 * Records how far the first-time tutorial has reached and reports each step to analytics. The
 * state only moves forward. On each advance the step being left is reported as completed and the
 * new step as started, each with a readable mission id taken from a fixed table.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class TutorialData
{
    private TutorialState _tutorialState;

    public TutorialData()
    {
    }

    public TutorialState tutorialState
    {
        get
        {
            return this._tutorialState;
        }
    }

    public void advanceTutorialTo(TutorialState pState)
    {
        // The state is an enum compared by order, so requests to stay at the same step or move
        // backward are ignored, and so is None. Example: at FTUE05, a request for FTUE03 returns
        // at once.
        if(this._tutorialState >= pState || pState.Equals(TutorialState.None))
        {
            return;
        }
        // No completion is reported for leaving None, because no mission was running.
        if(!this._tutorialState.Equals(TutorialState.None))
        {
            DeltaDNAManager.instance.logMissionEventFTUE("missionCompleted", this._tutorialState.ToString(), this._getMissionId(this._tutorialState));
        }
        this._tutorialState = pState;
        // Completed is the final state, so no mission is reported as started for it. Skipped steps
        // are never reported: going from FTUE02 to FTUE05 logs only FTUE02 completed and FTUE05
        // started.
        if(!this._tutorialState.Equals(TutorialState.Completed))
        {
            DeltaDNAManager.instance.logMissionEventFTUE("missionStarted", this._tutorialState.ToString(), this._getMissionId(this._tutorialState));
        }
    }

    /// <summary>
    /// Steps FTUE01 to FTUE19 have names. Any other value, including None and Completed, gives
    /// string.Empty.
    /// </summary>
    private string _getMissionId(TutorialState pState)
    {
        string missionId = string.Empty;
        switch(pState)
        {
            case TutorialState.FTUE01:
                missionId = "Title Screen";
                break;
            case TutorialState.FTUE02:
                missionId = "Dont Touch It Screen";
                break;
            case TutorialState.FTUE03:
                missionId = "First Wumbozi Screen";
                break;
            case TutorialState.FTUE04:
                missionId = "Load to Games01";
                break;
            case TutorialState.FTUE05:
                missionId = "Gameplay Round01";
                break;
            case TutorialState.FTUE06:
                missionId = "Results Screen01";
                break;
            case TutorialState.FTUE07:
                missionId = "Card Collection Moment01";
                break;
            case TutorialState.FTUE08:
                missionId = "Lets Do It Again Screen";
                break;
            case TutorialState.FTUE09:
                missionId = "Second Wumbozi Machine";
                break;
            case TutorialState.FTUE10:
                missionId = "Load to Games02";
                break;
            case TutorialState.FTUE11:
                missionId = "Gameplay Round02";
                break;
            case TutorialState.FTUE12:
                missionId = "Results Screen02";
                break;
            case TutorialState.FTUE13:
                missionId = "Card Collection Moment02";
                break;
            case TutorialState.FTUE14:
                missionId = "Collect All Cards Screen";
                break;
            case TutorialState.FTUE15:
                missionId = "Game Features Unlocked";
                break;
            case TutorialState.FTUE16:
                missionId = "Load to Games03";
                break;
            case TutorialState.FTUE17:
                missionId = "Gameplay Round03";
                break;
            case TutorialState.FTUE18:
                missionId = "Results Screen03";
                break;
            case TutorialState.FTUE19:
                missionId = "Daily Bonus Unlocked";
                break;
        }
        return missionId;
    }
}
