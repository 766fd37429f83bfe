/*
 * Drives this object's rotation from the device gyroscope. OnEnable turns the sensor on where it
 * is supported, and each frame the converted attitude is multiplied by two base rotations.
 * Activation recalibrates: quaternionBase cancels the gyro's current heading, and cameraBase
 * re-adds the object's current yaw (or identity on reset), so the view carries on from where it
 * was. Switching off only clears a flag and leaves the sensor running.
 */
using UnityEngine;

public class GyroController : MonoBehaviour {
	private const float lowPassFilterFactor = 0.2f;
	
	private Gyroscope gyroView;
	private bool gyroActive;
	private Quaternion cameraBase = Quaternion.identity;
	private Quaternion quaternionBase = Quaternion.identity;
	
	public bool GyroActive {
		get {
			return gyroActive;
		}
	}
	
	void OnEnable(){
		gyroActive = SystemInfo.supportsGyroscope;
		Debug.Log(gyroActive);
		if (gyroActive){
			gyroView = Input.gyro;
			gyroView.enabled = true;
		}
	}
	
	void Update(){
		if (gyroView != null && gyroActive && gyroView.enabled){
			// This uses the same conversion as UpdateCalibration, so the heading cancelled there
			// matches the one applied here.
			transform.rotation =  (cameraBase * (quaternionBase) * Quaternion.Euler(90, 0 ,0) * ConvertRotation(gyroView.attitude));
		}
	}	
	
	void ActivateGyro(bool active, bool reset){
		UpdateCalibration();
		UpdateCameraBaseRotation(reset);
		// Calibration runs even when active is false, so GyroOn(false) re-measures both bases but
		// leaves the gyro off.
		gyroActive = active;
	}
	
	void UpdateCalibration(){
		Quaternion rotation = Quaternion.Euler(90, 0, 0) * ConvertRotation(gyroView.attitude);
		quaternionBase = Quaternion.Inverse(Quaternion.Euler(0, rotation.eulerAngles.y, 0));
	}

	void UpdateCameraBaseRotation(bool reset){
		if (reset){
			cameraBase = Quaternion.identity;
		}
		
		else{
			cameraBase = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
		}
	}
	
	static Quaternion ConvertRotation(Quaternion q){
		return new Quaternion(q.x, q.y, -q.z, -q.w);
	}
// ACTIVATIONS
	public void GyroActivation(){
		// Every public switch needs gyroView, which is set only when the device reports a
		// gyroscope; without it they do nothing.
		if (gyroView != null){
			if (gyroActive){
				gyroActive = false;
			}
			
			else
				ActivateGyro(true, false);
		}
	}
	
	public void GyroOff(){
		if (gyroView != null && gyroActive){
			gyroActive = false;
		}
	}

	public void GyroOn(bool active){
		if (gyroView != null && !gyroActive){
			ActivateGyro(active, false);
		}
	}

	public void GyroReset(){
		if (gyroView != null && gyroView.enabled)
			ActivateGyro(true, true);
	}
}
