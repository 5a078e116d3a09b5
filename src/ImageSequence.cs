/*
 * Shows a stack of images one at a time, advancing when a fixed delay runs out in update or when
 * handleInput is called. Each advance slides the current image off to the left and reveals the
 * next one; after the last image the whole sequence slides away, hides itself and fires the
 * callback set through onComplete. update must run every frame, since it drives both the tweener
 * and the timer.
 */
using UnityEngine;

public class ImageSequence : Element {
	public delegate void ImageSequenceDelegate(params object[] args);

	private Element[] _images;
	private int _index;
	private WMTweener _tweener;
	private float _timer;
	private float _timerLimit;
	private bool _outOfPages;
	private bool _isComplete;

	private ImageSequenceDelegate _onComplete;
	private object[] _onCompleteArgs;

	public bool isComplete {
		get {
			return _isComplete;
		}
	}

  public ImageSequence(string[] pImageAssets, float pSwitchDelay, params object[] pParams)
    : base(pParams) {
    _tweener = new WMTweener();
    _outOfPages = false;
    _isComplete = false;
    _index = 0;
    _images = new Element[pImageAssets.Length];
    for (int i = 0; i < pImageAssets.Length; ++i) {
      
      // Each image sits 0.01 further along z than the one before it, e.g. the third image is at z
      // 0.02.
      _images[i] = addElement<Element>(new Element("asset", pImageAssets[i], "z", 0.01f*i));
      _images[i].sortingLayerName = "Foreground";
      if (i > 0) {
        _images[i].renderable.visible = false;
      }
    }
    _timerLimit = pSwitchDelay;
    // The timer starts full, so the first automatic advance comes one delay after creation.
    _timer = _timerLimit;
  }

  public override void dispose() {
    _tweener.dispose();
    _images = null;
    _tweener = null;
    _onComplete = null;
    _onCompleteArgs = null;
    base.dispose();
  }

  public override void update(float dt) {
    _tweener.update(dt);
    if (_timer > 0.0f) {
      _timer -= dt;
      // On the last image _goToNextImage does not reset the timer, so it stays at or below zero
      // and no further automatic advance fires.
      if (_timer <= 0.0f) {
        _goToNextImage();
      }
    }
    base.update(dt);
  }

  public bool handleInput() {
    if (_isComplete) {
      return false;
    }
    _goToNextImage();
    return true;
  }

  private void _goToNextImage() {
    // _outOfPages keeps repeat calls from restarting the exit tween while it is still running.
    if (_isComplete || _outOfPages) {
      return;
    }
    if (_index < _images.Length-1) {
      float a = _images[_index].pos.x - (ConstantsApp.VIEW_W*2);
      _tweener.tween(_images[_index++].pos, 0.2f, WMTweener.tweenDict("x", a), true, string.Empty);
      _images[_index].renderable.visible = true;
      _timer = _timerLimit;
    }
    else {
      _outOfPages = true;
      float a = _pos.x+_images[_index].pos.x - (ConstantsApp.VIEW_W*2);
      _tweener.tween(_pos, 0.2f, WMTweener.tweenDict("x", a), true, string.Empty).onComplete(onSequenceComplete);
    }
  }

  public void onSequenceComplete(params object[] pParams) {
    _isComplete = true;
    _render.visible = false;
    if (_onComplete != null) {
      _onComplete.Invoke(_onCompleteArgs);
    }
  }

  public void onComplete(ImageSequenceDelegate pFunction, params object[] pArgs) {
    _onComplete = pFunction;
    _onCompleteArgs = pArgs;
  }
}
