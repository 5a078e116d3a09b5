/*
 * Extends AnimatedElement with an active flag and an animation-complete trigger name, and exposes
 * inherited members through IRenderable and IScriptable. Each interface member is implemented
 * explicitly and forwards directly to the matching member of the element.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GameElement : AnimatedElement, IRenderable, IScriptable {
    /// <summary>
    /// Empty until setAnimationComplete is called, and reset to empty on dispose.
    /// </summary>
    protected string _animationCompleteTrigger;
    protected bool _active;

    public GameElement(params object[] pParams) : base(pParams) {
        _animationCompleteTrigger = string.Empty;
        _active = true;
    }

    override public void dispose() {
        _animationCompleteTrigger = string.Empty;
        base.dispose();
    }

    public void setAnimationComplete(string pAnimation) {
        _animationCompleteTrigger = pAnimation;
    }

    public bool active {
        get {
            return _active;
        }
        set {
            _active = value;
        }
    }

    /// <summary>
    /// These explicit implementations add no behaviour, so calls made through the interfaces reach
    /// the same inherited members as direct calls.
    /// </summary>
    int IRenderable.getRenderDepth() {
        return this.getRenderDepth();
    }
    
    int IRenderable.setRenderDepth(int pDepth) {
        return this.setRenderDepth(pDepth);
    }
    
    int IRenderable.depth {
        get {
            return this.depth;
        }
    }
    
    void IScriptable.setOrigin(float pX, float pY) {
        this.setOrigin(pX, pY);
    }
    
    void IScriptable.setTextureAsset(string pTexture) {
        this.setTextureAsset(pTexture);
    }
    
    bool IScriptable.doDelete {
        get {
            return this.doDelete;
        }
        set {
            this.doDelete = value;
        }
    }
    
    WMPoint IScriptable.pos {
        get {
            return this.pos;
        }
        set {
            this.pos = value;
        }
    }
    
    Renderable IScriptable.renderable {
        get {
            return renderable;
        }
    }
}
