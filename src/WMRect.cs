/*
 * An axis-aligned rectangle in which y grows downward, so top is y and bottom is y plus height.
 * The edge and center setters move the rectangle and keep its size, and the overlap, intersection,
 * clamping and containment tests all work from those edges.
 */
using UnityEngine;
public class WMRect {

	protected float _x;
	protected float _y;
	protected float _width;
	protected float _height;
	
	public WMRect(float pX = 0, float pY = 0, float pWidth = 0, float pHeight = 0) {
		this._x = pX;
		this._y = pY;
		this._width = pWidth;
		this._height = pHeight;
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
		get { return this._width; }
		set { this._width = value; }
	}
	
	public float height {
		get { return this._height; }
		set { this._height = value; }
	}
	
	public float left {
		get { return this._x; }
		set { this._x = value; }
	}
	
	public float top {
		get { return this._y; }
		set { this._y = value; }
	}
	
	public float right {
		get { return this._x + this._width; }
		// Example: with width 4, setting right to 10 puts x at 6.
		set { this._x = value - this._width; }
	}
	
	public float bottom {
		get { return this._y + this._height; }
		set { this._y = value - this._height; }
	}
		
	public float centerX {
		get { return this._x + this._width / 2; }
		set { this._x = value - this._width / 2; }
	}
	
	public float centerY {
		get { return this._y + this._height / 2; }
		set { this._y = value - this._height / 2; }
	}


	public bool intersects(WMRect pRect) {
		// Strict comparisons, so rectangles that only share an edge do not intersect.
		return (left < pRect.right && right > pRect.left && top < pRect.bottom && bottom > pRect.top);
	}

	public WMRect intersection(WMRect pRect) {
		// With no overlap the result is a zero-size rectangle at the origin.
		WMRect rect = new WMRect(0, 0, 0, 0);
		if(intersects(pRect)) {
			rect.x = (left > pRect.left) ? left : pRect.left;
			rect.y = (top > pRect.top) ? top : pRect.top;

			float rightSide = (right < pRect.right) ? right : pRect.right;
			float bottomSide = (bottom < pRect.bottom)? bottom : pRect.bottom;

			// Example: (0,0,4,4) and (2,1,4,4) give x 2, y 1, right 4 and bottom 4, so the
			// intersection is (2,1,2,3).
			rect.width = rightSide - rect.x;
			rect.height = bottomSide - rect.y;
		}
		return rect;
	}

	public WMPoint closestPtOnRect(WMPoint p) {
		WMPoint RootPoint = new WMPoint(0, 0, 0);
		// The input is copied so p is left unchanged; each axis is then clamped to the edges, so a
		// point inside comes back with the same coordinates and (-1,5) against (0,0,4,4) gives
		// (0,4).
		RootPoint.addPoint(p);

		if(p.x < left) {
			RootPoint.x = left;
		}
		if(p.x > right) {
			RootPoint.x = right;
		}
		if(p.y < top) {
			RootPoint.y = top;
		}
		if(p.y > bottom) {
			RootPoint.y = bottom;
		}
		return RootPoint;
	}

	public virtual bool containsWMPoint(WMPoint pPoint) {
		return this.contains(pPoint.x, pPoint.y);
	}
	
	public virtual bool containsVector3(Vector3 pPoint) {
		return this.contains(pPoint.x, pPoint.y);
	}
	
	public virtual bool contains(float pX, float pY) {
		// Inclusive on all sides, unlike intersects, so a point on the edge counts as inside.
		return (pX >= this._x && pY >= this._y && pX <= this._x + this._width && pY <= this._y + this._height);
	}
	
	public void toXY(float pX, float pY){
		this.x = pX;
		this.y = pY;
	}

	public void toWH(float pW, float pH){
		this.width = pW;
		this.height = pH;
	}

	public void toXYWH(float pX, float pY, float pW, float pH){
		this.toXY(pX, pY);
		this.toWH(pW, pH);
	}
	
	public override string ToString(){
		return "[WMRect] { x: " + this._x + " y: " + this._y + " w: " + this._width + " h: " + this._height + " }";
	}
	
}
