using UnityEngine;
/// <summary>
/// Coordinates are kept both as floats and as points; only the points feed the closest-point test
/// and only the floats feed ToString.
/// </summary>
public class WMTriangle {
	
	protected float _pX1;
	protected float _pY1;
	
	protected float _pX2;
	protected float _pY2;
	
	protected float _pX3;
	protected float _pY3;
	
	protected WMPoint _p1;
	protected WMPoint _p2;
	protected WMPoint _p3;

	public WMTriangle(float pX1, float pY1, float pX2, float pY2, float pX3, float pY3){
		
		this._pX1 = pX1;
		this._pY1 = pY1;
		this._p1 = new WMPoint(this._pX1, this._pY1, 0);
		
		this._pX2 = pX2;
		this._pY2 = pY2;
		this._p2 = new WMPoint(this._pX2, this._pY2, 0);
		
		this._pX3 = pX3;
		this._pY3 = pY3;
		this._p3 = new WMPoint(this._pX3, this._pY3, 0);
	}
	
	/// <summary>
	/// Checks Voronoi regions in order: vertex A, B, edge AB, vertex C, edge AC, edge BC, then the
	/// inside. Each test assumes the earlier ones failed, so the order must stay.
	/// </summary>
	public WMPoint ClosestPtOnTriangle(WMPoint wP) {
	 	
		WMPoint ab = this._p2.subtractPointCopy(this._p1);
	  	WMPoint ac = this._p3.subtractPointCopy(this._p1);
		WMPoint ap = wP.subtractPointCopy(this._p1);
		
		float d1 = ab.dot(ap);
	  	float d2 = ac.dot(ap);
		
	  	if (d1 <= 0 && d2 <= 0) {
			ap = null;
			return this._p1.copy(); //vA
		}
		// Check if P in vertex region outside B
		WMPoint bp = wP.subtractPointCopy(this._p2);
		float d3 = ab.dot(bp);
		float d4 = ac.dot(bp);
		if (d3 >= 0 && d4 <= d3) {
			bp = null;
			return this._p2.copy(); //vB
		}
		// Check if P in edge region of AB, if so return projection of P onto AB
		float vc = d1*d4 - d3*d2;
		if (vc <= 0 && d1 >= 0 && d3 <= 0) {
			float vab = d1 / (d1 - d3);
			// multiply changes ab in place; it is no longer needed after this return.
			return this._p1.addPointCopy(ab.multiply(vab)); //returns P1 and P2 projection.
		}
		// Check if P in vertex region outside C
		WMPoint cp = wP.subtractPointCopy(this._p3);
		float d5 = ab.dot(cp);
		float d6 = ac.dot(cp);
		if (d6 >= 0 && d5 <= d6) {
			cp = null;
			return this._p3.copy(); //vC
		}
		// Check if P in edge region of AC, if so return projection of P onto AC
		float vb = d5*d2 - d1*d6;
		if (vb <= 0 && d2 >= 0 && d6 <= 0) {
			float vbb = d2 / (d2 - d6);
			return this._p1.addPointCopy(ac.multiply(vbb)); //returns P1 and P3 projection.
		}
		// Check if P in edge region of BC, if so return projection of P onto BC
		float va = d3*d6 - d5*d4;
		if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0) {
			float vba = (d4 - d3) / ((d4 - d3) + (d5 - d6));
			return this._p2.addPointCopy(this._p3.subtractPointCopy(this._p2).multiply(vba)); //returns P2 and P3 projection.
		}
		// P inside face region. Compute Q through its barycentric coordinates (u,v,w)
		float denom = 1 / (va + vb + vc);
		float v = vb * denom;
		float w = vc * denom;
		// ab and ac are changed in place here too, so they must not be reused after this.
		return this._p1.addPointCopy(ab.multiply(v)).addPoint(ac.multiply(w)); 
	}
	
	public override string ToString(){
		return "[WMTriangle] { p1: " + this._pX1 + ", " + this._pY1 + " p2: " + this._pX2 + ", " + this._pY2 + " p3: " + this._pX3 + ", " + this._pY3 + " }";
	}

}
