/*
 * Extends WMRect with a z position and a depth, where front is z and back is z plus depth. The
 * point tests add the z range, but intersects, intersection and the inherited two-float contains
 * still compare only x and y.
 */
using UnityEngine;
public class WMRect3D : WMRect {

	protected float _z;
	protected float _depth;
	
	public WMRect3D(float pX = 0, float pY = 0, float pZ = 0, float pWidth = 0, float pHeight = 0, float pDepth = 0) : base(pX, pY, pWidth, pHeight) {
		this._z = pZ;
		this._depth = pDepth;
	}

	public float z {
		get { return this._z; }
		set { this._z = value; }
	}
	
	public float depth {
		get { return this._depth; }
		set { this._depth = value; }
	}
	
	public float front {
		get { return this._z; }
		set { this._z = value; }
	}
	
	public float back {
		get { return this._z + this._depth; }
		// Like right and bottom, setting back keeps the depth and moves z: a depth of 2 and a back
		// of 5 give z 3.
		set { this._z = value - this._depth; }
	}
	
	public float centerZ {
		get { return this._z + this._depth / 2; }
		set { this._z = value - this._depth / 2; }
	}

	public override bool containsWMPoint(WMPoint pPoint) {
		// Inclusive on every face, so a point whose z equals back counts as inside.
		return (pPoint.x >= this._x && pPoint.y >= this._y && pPoint.x <= this._x + this._width && pPoint.y <= this._y + this._height && pPoint.z >= this._z && pPoint.z <= this._z + this._depth);
	}
	
	public override bool containsVector3(Vector3 pPoint) {
		return (pPoint.x >= this._x && pPoint.y >= this._y && pPoint.x <= this._x + this._width && pPoint.y <= this._y + this._height && pPoint.z >= this._z && pPoint.z <= this._z + this._depth);
	}
	
	public void toXYZ(float pX, float pY, float pZ){
		this.toXY(pX, pY);
		this.z = pZ;
	}

	public void toWHD(float pW, float pH, float pD){
		this.toWH(pW, pH);
		this.depth = pD;
	}

	public void toXYZWHD(float pX, float pY, float pZ, float pW, float pH, float pD){
		this.toXYZ(pX, pY, pZ);
		this.toWHD(pW, pH, pD);
	}
	
	public override string ToString(){
		return "[WMRect3D] { x: " + this._x + " y: " + this._y + " z: " + this._z + " w: " + this._width + " h: " + this._height + " d: " + this._depth + " }";
	}

}
