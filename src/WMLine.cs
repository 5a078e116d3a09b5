/*
 * A 2D line segment between two mutable points that caches its length, direction vector, slope, y
 * intercept and unit normal. Every method that moves an endpoint ends with _calcProperties so the
 * cache stays current. p0 and p1 return the live points, so writing to them directly needs
 * recalculate afterwards. Segment tests, projection and rotation all read the cached vector and
 * normal.
 */
using UnityEngine;

public class WMLine {
    
    private WMPoint _p0;
	private WMPoint _p1;
		
	private WMPoint _normal;
	private WMPoint _vector;
	private WMPoint _parametricDenom;
	
	private float _slope;
	private float _yIntercept;
	private float _length;
	
	private float _inverseDeterminate;
	
	private float _xSegmentResult;
	private float _ySegmentResult;

	public WMLine(float pX0 = 0, float pY0 = 0, float pX1 = 0, float pY1 = 0) {
		
		// The points are created before toFloats because toFloats writes into them rather than
		// replacing them.
		this._p0 = new WMPoint(0, 0, 0);
		this._p1 = new WMPoint(0, 0, 0);
		
		this._normal = new WMPoint(0, 0, 0);
		this._vector = new WMPoint(0, 0, 0);
		this._parametricDenom = new WMPoint(0, 0, 0);

		this.toFloats(pX0, pY0, pX1, pY1);
		this._calcProperties();
	}
		
	/// <summary>
	/// After dispose, any member that touches the points throws NullReferenceException.
	/// </summary>
	public void dispose(){
		this._p0 			= null;
		this._p1 			= null;
		
		this._normal 		= null;
		this._vector 		= null;
		this._parametricDenom = null;
	}
	
	public WMPoint p0 {
		get {
			return _p0;
		}
	}
	
	public WMPoint p1 {
		get {
			return _p1;
		}
	}
	
	public float slope {
		get {
			return _slope;
		}
	}
	
	public float yIntercept {
		get {
			return _yIntercept;
		}
	}
	
	public WMPoint normal {
		get {
			return _normal;
		}
	}
	
	public WMPoint vector {
		get {
			return _vector;
		}
	}
	
	public WMPoint center {
		get {
			return new WMPoint(_p0.x + _vector.x / 2, _p0.y + _vector.y / 2);
		}
	}
	
	public float centerX {
		get {
			return _p0.x + _vector.x / 2;
		}
	}
	
	public float centerY {
		get {
			return _p0.y + _vector.y / 2;
		}
	}
	
	public WMPoint parametricDenom {
		get {
			return _parametricDenom;
		}
	}
	
	public float length {
		get {
			return _length;
		}
		set {
			// A zero-length line has no direction to scale, so the setter does nothing.
			if(this.length == 0) {
				return;
			}
			// Moves the end point along the current vector: a line (0,0)-(3,4) set to length 10
			// moves p1 to (6,8).
			_p1.to(_p0.x + _vector.x * (value/this.length), _p0.y + _vector.y * (value/this.length));
			this._calcProperties();
		}
	}

	public void recalculate() {
		this._calcProperties();
	}
	
	public WMPoint getPointAtT(float t) {
		return new WMPoint(p0.x + _vector.x * t, p0.y + _vector.y * t, 0);
	}
	
	public bool equals(WMLine pLine){
		// Exact float comparison of both endpoints in order, so a flipped copy is not equal.
		return (pLine.p0.equals(p0) && pLine.p1.equals(p1));
	}

	public void flip() {
		// p0 is copied first because its values are overwritten before p1 takes them.
		WMPoint newP0 = _p0.copy();
		_p0.toPoint(_p1);
		_p1.toPoint(newP0);
		newP0 = null;
		this._calcProperties();
	}
	
	public void clean() {
		this._p0.clean();
		this._p1.clean();
		this._calcProperties();
	}
	
	public WMLine copy() {
		return new WMLine(0, 0, 0, 0).to(this._p0, this._p1);
	}
		
	public WMLine to(WMPoint tp0, WMPoint tp1) {
		this._p0.toPoint(tp0);
		this._p1.toPoint(tp1);
		this._calcProperties();
		
		return this;
	}
	
	public WMLine toLine(WMLine pLine) {
		this._p0.toPoint(pLine.p0);
		this._p1.toPoint(pLine.p1);
		this._calcProperties();
		
		return this;
	}
	
	public WMLine toFloats(float p0x, float p0y, float p1x, float p1y) {
		this._p0.to(p0x,p0y,0);
		this._p1.to(p1x,p1y,0);
		
		this._calcProperties();
		
		return this;
	}
			
	public WMLine originTo(float pX, float pY, float pZ = 0) {
		this._p0.to(pX,pY,pZ);
		this._calcProperties();
		
		return this;
	}
		
	public void originToPoint(WMPoint pPoint) {
		this._p0.toPoint(pPoint);
		this._calcProperties();
	}
		
	public void endTo(float pX, float pY, float pZ = 0) {
		this._p1.to(pX,pY,pZ);
		this._calcProperties();
	}
		
	public void endToPoint(WMPoint pPoint) {
		this._p1.toPoint(pPoint);
		this._calcProperties();
	}
	
	public void rotate(float pAngle) {
		// The vector turns about p0 by pAngle degrees and p1 is rebuilt as p0 plus that vector, so
		// p0 stays fixed.
		this._vector.rotate(pAngle);
		
		this._p1.toPoint(this._p0.addPointCopy(this._vector));
		this._calcProperties();
	}
	
	public void rotateTo(float pAngle) {
		this._vector.rotateTo(pAngle);
		
		this._p1.toPoint(this._p0.addPointCopy(this._vector));
		this._calcProperties();
	}
	
	public void shiftOrigin(float pDist) {
		// Extends the line backwards past p0: for (0,0)-(3,4), shiftOrigin(5) moves p0 to (-3,-4)
		// and the length becomes 10. A pDist of 0 leaves p0 where it is, and a negative one moves
		// p0 toward p1.
		WMPoint newP0 = this._vector.reverseCopy();
		newP0.length = pDist;
		
		this._p0.addPoint(newP0);
		
		newP0 = null;
		
		this._calcProperties();
	}
	
	public void shiftEnd(float pDist) {
		this.length = this._length + pDist;
	}
	
	private void _calcProperties() {
		// Length is rounded to three decimals. Example: (0,0)-(3,4) gives length 5, vector (3,4),
		// slope 1.333, intercept 0 and normal (4,-3)/5 = (0.8,-0.6).
		this._length = Mathf.Round(Mathf.Sqrt((this._p0.x - this._p1.x) * (this._p0.x - this._p1.x) + (this._p0.y - this._p1.y) * (this._p0.y - this._p1.y)) * 1000) /1000f;
				
		this._vector.to(this.p1.x - this.p0.x, this.p1.y - this.p0.y, 0);
		
		this._slope = this._vector.y / this._vector.x;
		
		// A vertical line divides by zero above, so slope is replaced with 100000 and the
		// intercept is derived from that value.
		if(this.vector.x == 0) {
			this._slope = 100000f;
		}
		
		this._yIntercept = this.p0.y - (this._slope * this.p0.x);
		
		this._parametricDenom.to(this.p1.x - this.p0.x, this.p1.y - this.p0.y, 0);
		
		this._vector.pseudoCross(this._normal);
		this._normal.normalize();
	}
	
	public float testLineDot(WMLine pLine) {
		// The sign shows which side of pLine this line's direction points to: positive toward
		// pLine's normal, negative away from it, and zero when the lines are parallel.
		return this._vector.dot(pLine.normal);
	}
	
	public WMLine projectOntoLine(WMLine pLine) {
		// dot is the length of pLine's projection on this line's direction, so the square root
		// gives the size of its perpendicular part. The result runs from pLine.p0 to pLine.p1
		// moved that far along this line's normal.
		float dot = pLine.vector.dot(this.vector.normalizeCopy());
		return new WMLine(0,0,0,0).to(pLine.p0, pLine.p1.addPointCopy(this._normal.copyAndResize(Mathf.Sqrt(pLine.length * pLine.length - dot * dot))));
	}
	
	public bool testPointSegmentIntercept(WMPoint pPoint, bool pDebug = false) {
		
		// Each axis gets its own parameter t; a zero denominator means the segment does not move
		// on that axis, and t is taken as 0.
		if(this._parametricDenom.x == 0) {
			this._xSegmentResult = 0;
		}else{
			this._xSegmentResult = (pPoint.x - this.p0.x) / this._parametricDenom.x;
		}

		if(this._parametricDenom.y == 0) {
			this._ySegmentResult = 0;
		} else {
			this._ySegmentResult = (pPoint.y - this.p0.y) / this._parametricDenom.y;
		}
		
		if(pDebug) {
			Debug.Log("Seg : " + this._xSegmentResult + " , " + this._ySegmentResult);
		}
					
		// The axes are checked separately, so any point inside the segment's bounding box passes:
		// for (0,0)-(4,2), both (2,1) and (2,0) return true.
		if(this._xSegmentResult >= 0 && this._xSegmentResult <= 1 && this._ySegmentResult >= 0 && this._ySegmentResult <= 1) {
			return true;
		}
		return false;
	}
	
	public override string ToString() {
    	return "[SolterexLine] { (" + this._p0.x + ", " + this._p0.y + ", " + this._p0.z + ") ~> (" + this._p1.x + ", " + this._p1.y + ", " + this._p1.z + ") / Len: " + this._length + " ) }";
	}
}
