/*
 * Builds a button that can carry one main animated element, created from a key/value dictionary
 * during initialization, and lets callers show or hide its renderable. _init builds the element
 * from the "animation", "offsetX" and "offsetY" entries, and the constructor passes it to
 * addElement once base construction returns.
 */
using System;
using UnityEngine;

public class AnimatedButton : ButtonBase {
    private AnimatedElement _mainAnimation;
    public AnimatedButton(WMTweener pTweener, params object[] pParams) : base(pTweener, pParams) {
        // _mainAnimation is assigned only in _init, so the element is added only if base
        // construction already ran _init with an "animation" entry.
        if (_mainAnimation != null) {
            this.addElement<AnimatedElement>(_mainAnimation);
        }
        return;
    }

    public AnimatedElement mainAnimation {
        get {
            return _mainAnimation;
        }
    }

    protected override void _init(WMDictionary<string, object> pDict) {
        base._init(pDict);
        if (pDict.ContainsKey("animation")) {
            string assetName = System.Convert.ToString(pDict["animation"]);
            float offsetX = 0f;
            float offsetY = 0f;
            // A missing offset stays 0; a present value such as "12" converts to 12f.
            if (pDict.ContainsKey("offsetX")) {
                offsetX = System.Convert.ToSingle(pDict["offsetX"]);
            }
            if (pDict.ContainsKey("offsetY")) {
                offsetY = System.Convert.ToSingle(pDict["offsetY"]);
            }
            _mainAnimation = new AnimatedElement(new object[] {
                    "id",
                    "MainAnimation",
                    "asset",
                    assetName,
                    "x",
                    offsetX,
                    "y",
                    offsetY
                });
        }
        return;
    }

    public override void dispose() {
        _mainAnimation = null;
        base.dispose();
        return;
    }

    public virtual void hide() {
        renderable.visible = false;
        return;
    }

    public virtual void show() {
        renderable.visible = true;
        // Rendering follows the visibility change, while hide skips rendering.
        render();
        return;
    }

    public virtual void handleClick(WMEvent pEvent) {
        return;
    }
}
