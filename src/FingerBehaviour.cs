/*
 * Turns touch input on a full-screen UI element into camera control. One finger dragging rotates
 * the main camera, two fingers pinching change its field of view, and a short tap toggles the
 * bottom panel. Pointer-down and pointer-up keep a list of active touches, and its count picks the
 * gesture. The first finger down saves the gyro state and switches the gyro off, and the last
 * finger up restores it, so the gyro doesn't fight the touch.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class FingerBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler{
	private float sensitivity = 0.1f;
	private float timeMargin = 0.2f;
	private const float perspectiveZoomSpeed = 0.1f;
	private Vector2 tapPosition = new Vector2(-1,-1);
	private Vector2 PreviousPosition2D;
	private bool _tracking;
	private float clickTime;
	public PanelManager bottomControlPanel;
	private Camera cam;
	public GyroController gyro;
	private bool gyroState;
	
	private List<PointerEventData> touches;
	
	public bool Tracking	{
		get {
			return _tracking;
		}
		private set {
			_tracking = value;
		}
	}
	
	void Start()	{
		cam = Camera.main;
		touches = new List<PointerEventData>();
	}
	
	void Update()	{
		// Pinch zoom example: the fingers were 300 px apart last frame and are 400 px apart now,
		// so the difference is -100. That narrows the field of view by 10 degrees, which zooms in,
		// and the result is kept within 30–65.
		if (touches.Count == 2){
			Vector2 t0previousPos = touches[0].position - touches[0].delta;
			Vector2 t1previousPos = touches[1].position - touches[1].delta;
			
			float previousMagnitude = (t0previousPos - t1previousPos).magnitude;
			float currentMagnitude = (touches[0].position - touches[1].position).magnitude;
			
			float difference = previousMagnitude - currentMagnitude;
			cam.fieldOfView += difference * perspectiveZoomSpeed;
			cam.fieldOfView = Mathf.Clamp(cam.fieldOfView, 30f, 65f);
		}
	}
	
	private void RotateObjBy(Vector2 oldPosition, Vector2 currPosition){
		Vector2 finalRot = currPosition - oldPosition;
		// This is pixels per degree. On a 1080 px tall screen at a 60-degree field of view, 18 px
		// of drag turn the camera by one degree, so rotation keeps pace with the zoom.
		float multiplier = Screen.height / cam.fieldOfView;        
		Vector3 eulerRot = cam.transform.rotation.eulerAngles;
		// Vertical drag changes pitch, and horizontal drag changes yaw in the opposite direction.
		eulerRot += new Vector3(finalRot.y, -finalRot.x, 0) / multiplier;
		// Euler x comes back in the range 0–360. Pitch on one side of level runs 0–80 and on the
		// other 280–360, and overshoot on either side is pulled back to 80 or 280.
		if (eulerRot.x > 80f && eulerRot.x < 270){
			eulerRot.x = 80f;
		}
		else if (eulerRot.x < 280f && eulerRot.x > 270){
			eulerRot.x = 280f;
		}
		cam.transform.rotation = Quaternion.Euler(eulerRot);
	}
	
	
	// DIRECTIONAL EVENTS
#region Directional Controls
#region up
	public void OnPointerUp(PointerEventData data){
		if(touches.Count < 2){
			// A tap counts when the squared travel is under 10% of the screen height, e.g. 108 on
			// a 1080 px screen (about 10 px), and the finger lifts within 0.2 s.
			if(Vector2.SqrMagnitude(tapPosition - data.position) < (Screen.height * sensitivity)){
				if(Time.time - clickTime < timeMargin){
					bottomControlPanel.ShowSwitcher();
				}
			}
			// This runs only when the last finger lifts, restoring the gyro state that
			// OnPointerDown saved.
			gyro.GyroOn(gyroState);
		}
		Tracking = false;
		touches.Remove(data);
	}
#endregion

#region down
	public void OnPointerDown(PointerEventData data){
		// Only the first finger starts a gesture, so later fingers don't reset the tap timer or
		// overwrite the saved gyro state.
		if(touches.Count == 0){
			clickTime = Time.time;
			gyroState = gyro.GyroActive;
			tapPosition = data.position;
			gyro.GyroOff();
		}
		touches.Add(data);
	}
#endregion

#region drag
	public void OnDrag(PointerEventData data){
		if(touches.Count == 1){
			// The first drag event only starts tracking, because there is no previous position yet
			// to rotate from.
			if (!_tracking){
				Tracking = true;
			}
			else{
				RotateObjBy(PreviousPosition2D, data.position);		
			}
			// The position is stored for the next drag event, which rotates by the difference.
			PreviousPosition2D = Input.mousePosition;
		}
	}

#endregion
#endregion
}
