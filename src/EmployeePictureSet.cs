/*
 * A group of six EmployeePicture children whose images and positions are chosen from the saved
 * story state when the set is built. Each picture receives a reference back to the set and the
 * caller's click delegate, and all of them are disabled when the set is built disabled. The set
 * holds an Idle or Action state. Pictures read it through isIdle and change it through setIdle and
 * setActive, so one picture's animation holds off clicks on the rest.
 */
using System;

public class EmployeePictureSet : Element
{
    private enum StateSet : int
    {
        None = 0,
        Idle = 1,
        Action = 2,
    }

    private EmployeePictureSet.StateSet _state;

    /// <summary>
    /// Captured once in the constructor, so the layout does not follow later story changes.
    /// </summary>
    private StoryState _storyState;

    /// <summary>
    /// Handed to the constructor of every picture.
    /// </summary>
    private WMTweener _tweener;

    /// <summary>
    /// When true, each picture is disabled right after it is created.
    /// </summary>
    private bool _disabled;

    public EmployeePictureSet(WMTweener pTweener, WMEventDispatcher.EventDelegate pDelegate, bool pDisabled, params object[] pParams) : base(pParams)
    {
        this._storyState = SaveManager.instance.saveData.storyData.storyState;
        this._tweener = pTweener;
        this._disabled = pDisabled;
        StoryState storyState = this._storyState;
        // Story2 mixes SQ and SB images, the three Story3 states use SQ for all six, and Menu1 and
        // all other states use SB for all six. The Story3 layout moves the first two pictures to x
        // of about -1.3; the other four share the Story2 positions.
        switch (storyState)
        {
        case StoryState.Story2:
        {
            this._createPicture(pDelegate, "Employee of Month SQ", -0.17f, -1.39f, 355.09f);
            this._createPicture(pDelegate, "Employee of Month SB", 0.95f, -1.35f, 0f);
            this._createPicture(pDelegate, "Employee of Month SB", -0.11f, -0.12f, 0f);
            this._createPicture(pDelegate, "Employee of Month SQ", 1.01f, -0.12f, 2.95f);
            this._createPicture(pDelegate, "Employee of Month SB", -0.09f, 1.1f, 0f);
            this._createPicture(pDelegate, "Employee of Month SB", 1.07f, 1.09f, 358.24f);
            break;
        }
        case StoryState.Story3A:
        case StoryState.Story3B:
        case StoryState.Story3C:
        {
            this._createPicture(pDelegate, "Employee of Month SQ", -1.31f, -0.14f, 355.09f);
            this._createPicture(pDelegate, "Employee of Month SQ", -1.32f, 1.1f, 0f);
            this._createPicture(pDelegate, "Employee of Month SQ", -0.11f, -0.12f, 0f);
            this._createPicture(pDelegate, "Employee of Month SQ", 1.01f, -0.12f, 2.95f);
            this._createPicture(pDelegate, "Employee of Month SQ", -0.09f, 1.1f, 0f);
            this._createPicture(pDelegate, "Employee of Month SQ", 1.07f, 1.09f, 358.24f);
            break;
        }
        default:
        {
            switch (storyState)
            {
            case StoryState.Menu1:
            {
                this._createPicture(pDelegate, "Employee of Month SB", -0.17f, -1.39f, 355.09f);
                this._createPicture(pDelegate, "Employee of Month SB", 0.95f, -1.35f, 0f);
                this._createPicture(pDelegate, "Employee of Month SB", -0.11f, -0.12f, 0f);
                this._createPicture(pDelegate, "Employee of Month SB", 1.01f, -0.12f, 2.95f);
                this._createPicture(pDelegate, "Employee of Month SB", -0.09f, 1.1f, 0f);
                this._createPicture(pDelegate, "Employee of Month SB", 1.07f, 1.09f, 358.24f);
                break;
            }
            default:
            {
                this._createPicture(pDelegate, "Employee of Month SB", -0.17f, -1.39f, 355.09f);
                this._createPicture(pDelegate, "Employee of Month SB", 0.95f, -1.35f, 0f);
                this._createPicture(pDelegate, "Employee of Month SB", -0.11f, -0.12f, 0f);
                this._createPicture(pDelegate, "Employee of Month SB", 1.01f, -0.12f, 2.95f);
                this._createPicture(pDelegate, "Employee of Month SB", -0.09f, 1.1f, 0f);
                this._createPicture(pDelegate, "Employee of Month SB", 1.07f, 1.09f, 358.24f);
                break;
            }
            }
            break;
        }
        }
        // Each picture's constructor has already called setIdle, so this entry only repeats the
        // Idle state after all six exist.
        this._setState(EmployeePictureSet.StateSet.Idle);
    }

    public bool isIdle
    {
        get
        {
            // True only in Idle; Equals on the enum compares values.
            return this._state.Equals(EmployeePictureSet.StateSet.Idle);
        }
    }

    public override void dispose()
    {
        base.dispose();
    }

    public override void update(float dt)
    {
        base.update(dt);
    }

    public void setIdle()
    {
        this._setState(EmployeePictureSet.StateSet.Idle);
    }

    public void setActive()
    {
        this._setState(EmployeePictureSet.StateSet.Action);
    }

    protected override void _init(WMDictionary<string, object> pDict)
    {
        base._init(pDict);
    }

    private void _createPicture(WMEventDispatcher.EventDelegate pDelegate, string picName, float pX, float pY, float pRotZ = 0f)
    {
        // All six pictures are created with the same id "Picture1" and with this set as their
        // owner.
        EmployeePicture employeePicture = base.addElement<EmployeePicture>(new EmployeePicture(this._tweener, this, new object[]
        {
            "id",
            "Picture1",
            "animation",
            "EmployeePic",
            "x",
            pX,
            "y",
            pY,
            "rotZ",
            pRotZ
        }));
        // EmployeePicture's own code starts no clip, so this call chooses which image the picture
        // shows.
        employeePicture.mainAnimation.animate(picName);
        // Picture clicks go to the caller's delegate, which starts the picture's own animation
        // (handleClick) outside story and first-run play.
        employeePicture.dispatcher.addEventListener("solterexBtnClick", pDelegate);
        if (this._disabled)
        {
            // Disabling comes after the listener is added, so a disabled picture still carries the
            // listener.
            employeePicture.disable();
        }
    }

    private void _setState(EmployeePictureSet.StateSet pState)
    {
        // Both states only record the value; other code sees the state through isIdle.
        this._state = pState;
        switch (this._state)
        {
        case EmployeePictureSet.StateSet.Idle:
        {
            break;
        }
        case EmployeePictureSet.StateSet.Action:
        {
            break;
        }
        }
    }
}
