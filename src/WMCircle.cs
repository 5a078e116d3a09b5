/*
 * A 2D circle that tests whether points lie inside it and whether it overlaps a WMTriangle,
 * leaving the offset to the triangle's nearest point in normal. The point tests read x and y, but
 * the triangle test reads a center set at construction and by updatedCenter, so after toXY a
 * caller must also call updatedCenter for that test.
 */
using UnityEngine;
public class WMCircle {
	
	protected float _x;
	protected float _y;
	
	protected Vector3 _vCenter;
	protected WMPoint _wmCenter;
	
	protected float _radius;
	
	protected WMPoint _normal;
			
	public WMCircle(float pX, float pY, float radius) {
		this._x = pX;
		this._y = pY;
		
		this._vCenter = new Vector3(this._x, this._y);
		this._wmCenter = new WMPoint(this._x, this._y, 0);
		
		this._radius = radius;
		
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
	
	public float radius {
		get { return this._radius; }
		set { this._radius = value; }
	}
		
	public WMPoint normal {
		get { return this._normal; }
		set { this._normal = value;}
	}
			
	public void updatedCenter(WMPoint wP) {
		this._wmCenter = wP;
	}
	
	public virtual bool containsWMPoint(WMPoint pPoint) {
		// Compares squared distance with squared radius, so no square root is taken and points on
		// the edge count as inside.
		return WMMath.distBetweenPointsSquared(pPoint, new WMPoint(this._x, this._y, 0)) <= this._radius * this._radius;
	}
	
	public virtual bool containsVector3(Vector3 pPoint) {
		return WMMath.distBetweenVecPointsSquared(pPoint, new Vector3(this._x, this._y)) <= this._radius * this._radius;
	}
	
	public virtual bool TestCircleAgainstTriangle(WMTriangle wT) {
		WMPoint P = wT.ClosestPtOnTriangle(this._wmCenter);
		// The closest point is a new object, so flipping its y leaves the triangle alone. Example:
		// center (0,0), radius 1 and closest point (0.6, 0.8) give normal (0.6, -0.8) and a dot
		// product of 1, so the test returns true.
		P.y *= -1;
		
	  	this._normal.to(P.x - this._wmCenter.x, P.y + this._wmCenter.y ,0);
		
		bool rBool = this._normal.dot(this._normal) <= this._radius * this._radius;
	  	
		P = null;
		return rBool;
	}
	
	public void toXY(float pX, float pY){
		this.x = pX;
		this.y = pY;
	}
	
	public override string ToString(){
		return "[WMCircle] { x: " + this._x + " y: " + this._y + " radius:  " + this._radius + " }";
	}
	
}
