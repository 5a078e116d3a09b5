/*
 * A pop-in loading indicator whose inner sprite spins continuously. show and hide tween its scale
 * on a tweener passed in by the caller, which must keep updating that tweener.
 */
using UnityEngine;

public class LoadSpinner : Element {
	private Element _spinner;
	private WMTweener _tweener;
	private float _targetScaleX;
	private float _targetScaleY;

  public LoadSpinner(WMTweener pTweener, params object[] pParams)
    : base(pParams) {
    _tweener = pTweener;

    _spinner = addElement<Element>(new Element("asset", "Loader1"));
    _spinner.addElement<Element>(new Element("asset", "Loader2", "z", -0.01f));
    // The scale given at construction becomes the target for show; the scale then collapses to
    // zero so the spinner starts hidden.
    _targetScaleX = renderable.scaleX;
    _targetScaleY = renderable.scaleY;
    renderable.scaleX = 0.0f;
    renderable.scaleY = 0.0f;
  }

  public override void dispose() {
    _tweener = null;
    _spinner = null;
    base.dispose();
  }

  public override void update(float dt) {
    // Rotation grows by 500 per second of dt, whether the spinner is shown or not.
    _spinner.renderable.rotationZ += 500 * dt;
    base.update(dt);
  }

  public void show() {
    _tweener.tween(renderable, 0.5f, WMTweener.tweenDict("scaleX", _targetScaleX, "scaleY", _targetScaleY),
      true, "bounceOut");
  }

  public void hide() {
    _tweener.tween(renderable, 0.2f, WMTweener.tweenDict("scaleX", 0.0f, "scaleY", 0.0f),
      true, "quadIn");
  }
}
