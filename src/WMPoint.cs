/*
 * A 3D point or vector whose components, cached length and dirty flag are held in its WMData base
 * under named getFloat and setFloat entries. Methods named with Copy return new points; the others
 * change this point and return it for chaining. Only methods that call calculateLength keep the
 * cached length current; the x, y and z setters, rotate, reverse and clean leave it as it was.
 */
using System;
using UnityEngine;
public class WMPoint : WMData {

	public WMPoint(float pX = 0, float pY = 0, float pZ = 0) {
		this._x = pX;
		this._y = pY;
		this._z = pZ;
		
		this.dirty = true;
		
		// Components are rounded to three decimals, so new WMPoint(1.23456, 0) holds x 1.235 and
		// length 1.235.
		this.clean();
		this.calculateLength();
	}

	private float _x {
		get { return this.getFloat("x"); }
		set { this.setFloat("x", value); }
	}
	
	private float _y {
		get { return this.getFloat("y"); }
		set { this.setFloat("y", value); }
	}
	
	private float _z {
		get { return this.getFloat("z"); }
		set { this.setFloat("z", value); }
	}

	private float _length {
		get { return this.getFloat("length"); }
		set { this.setFloat("length", value); }
	}

	public float x {
		get { return this._x; }
		set { this._x = value; }
	}

	public float y {
		get { return this._y; }
		set { this._y = value; }
	}

	public float z {
		get { return this._z; }
		set { this._z = value; }
	}

	public float angle {
		// Degrees from atan2, in the range -180 to 180; (0,1) gives 90.
		get { return Mathf.Atan2(this.y, this.x) * 180 / (float) Math.PI; }
	}
	
	public bool dirty {
		get { return this.getBool("dirty"); }
		set { this.setBool("dirty", value); }
	}
	
	public WMPoint clean() {
		this._x = Mathf.Round(this._x * 1000) / 1000f;
		this._y = Mathf.Round(this._y * 1000) / 1000f;
		this._z = Mathf.Round(this._z * 1000) / 1000f;
		return this;
	}

	public WMPoint to(float pX, float pY, float pZ = 0) {
		this._x = pX;
		this._y = pY;
		this._z = pZ;
		this.calculateLength();
		
		return this;
	}

	public WMPoint toPoint(WMPoint pPoint) {
		this._x = pPoint.x;
		this._y = pPoint.y;
		this._z = pPoint.z;
		
		this.calculateLength();
		
		return this;
	}
	
	public WMPoint toVector3(Vector3 pPoint) {
		this._x = pPoint.x;
		this._y = pPoint.y;
		this._z = pPoint.z;
		
		this.calculateLength();
		
		return this;
	}
	
	public Vector3 vector3 {
		get { return new Vector3(this._x, this._y, this._z); }
	}
	
	public WMPoint addTo(float pX, float pY, float pZ = 0) {
		this._x += pX;
		this._y += pY;
		this._z += pZ;
		
		this.calculateLength();
		
		return this;
	}
		
	public WMPoint addVector3(Vector3 pVec) {
		this._x += pVec.x;
		this._y += pVec.y;
		this._z += pVec.z;
		
		this.calculateLength();
		
		return this;
	}
	
	public WMPoint addPoint(WMPoint pPoint) {
		this.addTo(pPoint.x,pPoint.y,pPoint.z);
		return this;
	}

	public WMPoint addCopy(float pX, float pY, float pZ = 0) {
		return new WMPoint(this._x + pX,this._y + pY,this._z + pZ);
	}

	public WMPoint addPointCopy(WMPoint pPoint) {
		return this.addCopy(pPoint.x,pPoint.y,pPoint.z);
	}

	public WMPoint subtract(float pX, float pY, float pZ = 0) {
		this._x -= pX;
		this._y -= pY;
		this._z -= pZ;
		
		this.calculateLength();
		
		return this;
	}

	public WMPoint subtractPoint(WMPoint pPoint) {
		this.subtract(pPoint.x,pPoint.y,pPoint.z);
		
		return this;
	}

	public WMPoint subtractCopy(float pX, float pY, float pZ = 0) {
		return new WMPoint(this._x - pX,this._y - pY,this._z - pZ);
	}

	public WMPoint subtractPointCopy(WMPoint pPoint) {
		return this.subtractCopy(pPoint.x,pPoint.y,pPoint.z);
	}

	public WMPoint multiply(float pScalar) {
		this._x *= pScalar;
		this._y *= pScalar;
		this._z *= pScalar;
		
		// Unlike add and subtract, multiply and divide round the result to three decimals before
		// recomputing length.
		this.clean();
		
		this.calculateLength();
		
		return this;
	}

	public WMPoint multiplyCopy(float pScalar) {
		return new WMPoint(this._x * pScalar,this._y * pScalar,this._z * pScalar);
	}
	
	public WMPoint divide(float pScalar) {
		this._x /= pScalar;
		this._y /= pScalar;
		this._z /= pScalar;
		
		this.clean();
		
		this.calculateLength();
		
		return this;
	}

	public WMPoint divideCopy(float pScalar) {
		return new WMPoint(this._x / pScalar,this._y / pScalar,this._z / pScalar);
	}

	public WMPoint reverse() {
		this._x *= -1;
		this._y *= -1;
		this._z *= -1;
		
		return this;
	}

	public WMPoint copy() {
		return new WMPoint(this._x, this._y, this._z);
	}

	public WMPoint copyAndResize(float pLen) {
		// A target length of 0 returns a zero point; otherwise the copy is scaled by pLen over the
		// cached length.
		if(pLen == 0) {
			return new WMPoint(0,0,0);
		}
				
		return this.multiplyCopy(pLen / this._length);
	}

	public bool equals(WMPoint pPoint) {
		// Exact float comparison, so values that differ in any digit are unequal.
		return (this._x == pPoint.x && this._y == pPoint.y && this._z == pPoint.z);
	}
	
	public bool equalsNumber(float pX, float pY) {
		return (this._x == pX && this._y == pY);
	}
	
	public bool equalsNumber(float pX, float pY, float pZ) {
		return (this._x == pX && this._y == pY && this._z == pZ);
	}
	
	public float length {
		get {
			return this._length;
		}
		set {
			// A zero-length point has no direction to scale, so it and a requested length of 0
			// both reset to the origin. Example: (3,4) set to length 10 is multiplied by 2, giving
			// (6,8).
			if(this._length == 0 || value == 0) {
				this.to(0,0,0);
				return;
			}
			this.multiply(value / this._length);
		}
	}
	
	public WMPoint reverseCopy() {
		return new WMPoint(this._x * -1, this._y * -1, this._z * -1);
	}

	public WMPoint normalize() {
		// A zero vector is returned unchanged instead of dividing by zero.
		if(this._length == 0) {
			return this;
		}
		
		this._x /= this._length;
		this._y /= this._length;
		this._z /= this._length;
		
		this.calculateLength();
		
		return this;
	}
	
	public WMPoint normalizeTo(float pLen) {
		this.length = pLen;
		return this;
	}

	public WMPoint normalizeCopy() {
		if(this._length == 0) {
			return new WMPoint(0,0,0);
		}
		return new WMPoint(this._x/this._length,this._y/this._length,this._z/this._length);
	}

	public void pseudoCross(WMPoint pPoint) {
		// Writes into pPoint, not this point, the vector turned a quarter turn clockwise in a y-up
		// frame: (3,4) gives (4,-3). WMLine builds its normal from this.
		pPoint.to(this._y, -this._x, this._z);
	}

	public WMPoint calculateLength() {
		this._length = Mathf.Sqrt(this._x * this._x + this._y * this._y + this._z * this._z);
		return this;
	}

	public void rotate(float pAngle) {
		// Converts degrees to radians; the 2D rotation below turns counterclockwise in a y-up
		// frame, so (1,0) rotated by 90 becomes about (0,1).
		pAngle = pAngle * 0.0174532925f;
		float newX = this.x * Mathf.Cos(pAngle) - this.y * Mathf.Sin(pAngle);
		float newY = this.y * Mathf.Cos(pAngle) + this.x * Mathf.Sin(pAngle);
		this.x = newX;
		this.y = newY;
	}
	
	public void rotateTo(float pAngle) {
		this.rotate(pAngle - this.angle);
	}

	public float getAngleBetween(WMPoint pPoint) {
		if(pPoint.length == 0 || this.length == 0) {
			return 0;
		}
		// The constant converts radians to degrees, and the result is the unsigned angle from 0 to
		// 180. A vector of length 0 returns 0 before any division by zero can happen.
		return (float) (57.2957763671875 * Mathf.Acos((pPoint.x * this.x + pPoint.y * this.y) / (pPoint.length * this.length)));
	}

	public float dot(WMPoint pVector) {
		// Only x and y count here, as in cross, which returns the z of the 2D cross product.
		return this.x * pVector.x + this.y * pVector.y;
	}

	public float cross(WMPoint pVector) {
		return this.x * pVector.y - this.y * pVector.x;
	}

	public override string ToString() {
		return "[SolterexPoint] { x: " + this._x + " y: "+ this._y + " z: "+ this._z +" }";
	}
	
	protected override void _onMutate(string pString) {
		// Any other key that is written marks the point dirty; the early return for "dirty" keeps
		// setting the flag from marking itself again.
		if(pString == "dirty") {
			return;
		}
		this.dirty = true;
	}

}
