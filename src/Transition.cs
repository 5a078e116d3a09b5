/// <summary>
/// Plays a white overlay around a callback: openTransition adds a white element, fades it in over
/// 0.1 s, calls the stored delegate with its arguments, then fades it out over 0.1 s and clears
/// active. Calls to openTransition while active are ignored. The tweener is created, updated and
/// disposed by this element.
/// </summary>
public class Transition : Element
{
    private WMTweener _tweener;
    private Element _element;
    private TransitionType _type;

    public delegate void TransitionDelegate(params object[] args);
    private TransitionDelegate _onComplete;
	private object[] _onCompleteArgs;
	
    private bool _active;
    public bool active { get { return _active; } }


    public Transition(params object[] pParams)
        :base(pParams)
    {
        _tweener = new WMTweener();
    }

    public override void dispose()
    {
        _tweener.dispose();
        _tweener = null;
        _onComplete = null;
        _onCompleteArgs = null;
        _element = null;
		base.dispose();
    }

    public override void update(float dt)
    {
        _tweener.update(dt);
        base.update(dt);
    }
	
	public void openTransition(TransitionDelegate pFunction, params object[] pArgs)
	{
		if(_active)
			return;
		
		_onComplete = pFunction;
		_onCompleteArgs = pArgs;
		_active = true;
		_type = TransitionType.White;
        // Each open adds a new white element scaled to 1366 × 786, starting fully transparent.
        _element = addElement<Element>(new Element("asset", "white", "scaleX", 1366f, "scaleY", 786f));
		_element.renderable.alpha = 0;
		_tweener.tween(_element.renderable, .1f, WMTweener.tweenDict("alpha", 1f)).onComplete(_onTransitionOpenComplete);
	}
	
	private void _onTransitionOpenComplete(params object[]pParams)
	{
		// The callback runs at full white, before the fade-out starts; onComplete can replace it
		// until then.
		_onComplete(_onCompleteArgs);
		closeTransition();
	}
	
	public void closeTransition()
	{
		switch(_type)
		{
		case TransitionType.White: _tweener.tween(_element.renderable, .1f, WMTweener.tweenDict("alpha", 0f)).onComplete(_onTransitionCloseComplete);break;
		}
	}
	
	private void _onTransitionCloseComplete(params object[]pParams)
	{
		_active = false;	
	}
	
	public void onComplete(TransitionDelegate pFunction, params object[] pArgs)
	{
		_onComplete = pFunction;
		_onCompleteArgs = pArgs;
	}
}
