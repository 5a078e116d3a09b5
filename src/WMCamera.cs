/*
 * Wraps a Unity camera so callers move it through a Renderable whose y axis points down; update
 * copies that state onto the transform and orthographicSize only while the renderable is dirty.
 * Velocity is applied by a separate call, so callers integrate with updatePositionFromVelocity
 * before calling update.
 */
using UnityEngine;
public class WMCamera {
	
	private Renderable _renderable;
		
	private Transform _transform;
	private Camera _camera;
	
	private WMPoint _velocity;
		
	public WMCamera(Camera pCamera) {
		this._camera = pCamera;
		this._transform = this._camera.transform;
		
		this._renderable = new Renderable();
		
		this.size = this._camera.orthographicSize;
		this._renderable.x = this._transform.localPosition.x;
		// The y sign is flipped on the way in and flipped back when applied: a transform y of 2 is
		// stored as -2 and written back as 2.
		this._renderable.y = -this._transform.localPosition.y;
		this._renderable.z = this._transform.localPosition.z;
		
		this._velocity = new WMPoint(0f, 0f, 0f);
	}
	
	public WMPoint velocity {
		get { return _velocity; }
	}
	
	public Camera camera {
		get { return this._camera; }
	}
	
	public void update(float dt) {
		this._render();
	}
	
	private void _render() {
		this._applyRenderable();
	}
	
	private void _applyRenderable() {
		if(this._renderable.dirty) {
			// Cleared before the writes, so the same state is not applied again next frame;
			// rotation angles are negated to match the flipped y.
			this._renderable.dirty = false;
			
			this._transform.localPosition = new Vector3(this._renderable.x, -this._renderable.y, this._renderable.z);
			this._transform.localRotation = Quaternion.Euler(new Vector3(-this._renderable.rotationX, -this._renderable.rotationY, -this._renderable.rotationZ));
			this._transform.localScale = new Vector3(this._renderable.scaleX, this._renderable.scaleY, this._renderable.scaleZ);

			this._camera.orthographicSize = this.size;
		}
	}
	
	public float size {
		get { return this._renderable.getFloat("size"); }
		set { this._renderable.setFloat("size", value); }
	}
	
	public Renderable renderable {
		get { return this._renderable; }
	}
	
	public void updatePositionFromVelocity(float dt) {
		// Example: a velocity x of 4 and a dt of 0.5 move x by 2.
		this._renderable.x += this._velocity.x * dt;
		this._renderable.y += this._velocity.y * dt;
		this._renderable.z += this._velocity.z * dt;
	}
	
	/*
	 *	Converts a point in screen space and returns its position in world space.
	 * 	Screen space is defined in pixels. The bottom-left of the screen is (0,0); the right-top is (pixelWidth,pixelHeight).
	 */
	public Vector3 screenToWorldPoint(float x, float y, float z) {
		return this.screenToWorldPoint(new Vector3(x, y, z));
	}
	
	public Vector3 screenToWorldPoint(WMPoint point) {
		return this.screenToWorldPoint(point.vector3);
	}
	
	public Vector3 screenToWorldPoint(Vector3 vector) {
		return this.camera.ScreenToWorldPoint(vector);
	}
	
	public void reset() {
		this.renderable.x = 0f;
		this.renderable.y = 0f;
		// z, rotation and scale keep their values.
		this.size = 3.8f;
	}

}
