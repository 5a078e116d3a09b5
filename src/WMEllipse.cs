/*
 * An axis-aligned ellipse whose width and height are half-axes, with point containment tests and a
 * helper that stores a point on its outline for reading through closestPoint.
 */
using UnityEngine;
public class WMEllipse {
	
	protected float _x;
	protected float _y;
	
	protected Vector3 _vCenter;
	protected WMPoint _wmCenter;
	
	protected float _rWidth;
	protected float _rHeight;
	
	protected WMPoint _normal;
	
	protected Vector3 _closestPt;
			
	public WMEllipse(float pX, float pY, float rWidth, float rHeight) {
		this._x = pX;
		this._y = pY;
		
		this._vCenter = new Vector3(this._x, this._y);
		this._wmCenter = new WMPoint(this._x, this._y, 0);
		
		this._rWidth = rWidth;
		this._rHeight = rHeight;
		
		this._normal = new WMPoint(0, 0, 0);
	}
	
	public float x {
		get { return this._x; }
		set { this._x = value; }
	}
	
	public float y {
		get { return this._y; }
		set { this._y = value; }
	}
	
	public float width {
		get { return this._rWidth; }
		set { this._rWidth = value; }
	}
	
	public float height {
		get { return this._rHeight; }
		set { this._rHeight = value; }
	}
		
	public WMPoint normal {
		get { return this._normal; }
		set { this._normal = value; }
	}

	
	public Vector3 closestPoint {
		get { return this._closestPt; }	
	}
			
	public void updatedCenter(WMPoint wP){
		this._wmCenter = wP;
	}
	
	public void updatedCenter(Vector3 vP){
		this._vCenter = vP;
	}
	
	public virtual bool containsWMPoint(WMPoint pPoint) {
		// Each axis offset is divided by its half-axis and squared, and the point is inside when
		// the sum is at most 1. Example: center (0,0), width 2, height 1 and point (1, 0.5) give
		// 0.25 + 0.25 = 0.5, so the result is true.
		float fX = (pPoint.x - this._x) * (pPoint.x - this._x) / (this._rWidth * this._rWidth);
		float fY = (pPoint.y - this._y) * (pPoint.y - this._y) / (this._rHeight * this._rHeight);
		
		return (fX + fY <= 1);
	}
	
	public virtual bool containsVector3(Vector3 pPoint) {
		float fX = (pPoint.x - this._x) * (pPoint.x - this._x) / (this._rWidth * this._rWidth);
		float fY = (pPoint.y - this._y) * (pPoint.y - this._y) / (this._rHeight * this._rHeight);
					
		return (fX + fY <= 1);
	}
	
	/// <summary>
	/// Scales pt into the space where the ellipse is a unit circle, pushes it onto that circle
	/// along the ray from the center, then scales it back. Example: center (0,0), width 2, height 1
	/// and pt (4,0) map to (2,0), normalize to (1,0) and store (2,0). A pt at the center gives a
	/// zero vector, and dividing by its zero length makes the components NaN. Nothing is returned;
	/// the result is only kept in _closestPt.
	/// </summary>
	public void _findClosestPtOnEllipse(Vector3 pt) {

	  // pretend the ellipse is a unit circle - work out where
	  // the point lies on this unit circle
	  Vector3 vUC = new Vector3((pt.x - this._x) / this._rWidth,(pt.y - this._y) / this._rHeight);
	  // normalize - ie find point on unit circle
	  Vector3 N = vUC / Mathf.Sqrt(vUC.x * vUC.x + vUC.y * vUC.y);

	  // convert back to ellipse
	  this._closestPt = new Vector3(N.x * this._rWidth + this._x,N.y * this._rHeight + this._y);
	  
	}
	
	public void toXY(float pX, float pY){
		this.x = pX;
		this.y = pY;
	}
	
	public override string ToString(){
		return "[WMEllipse] { x: " + this._x + " y: " + this._y + " half width:  " + this._rWidth + " half height: " + this._rHeight + " }";
	}
	
}
