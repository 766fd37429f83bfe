/*
 * Lets the video slider act as a scrubber. Pressing sets IsSeeking and pauses, each drag seeks to
 * the slider's value in milliseconds, and releasing resumes only if the video was playing at the
 * press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SliderButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler{
	private Slider slider;
	public IxtavanVideoController video;
	private bool isVideoPlaying;

	void Awake(){
		slider = gameObject.GetComponent<Slider>();
	}
	

	public void OnPointerDown(PointerEventData data){
		video.IsSeeking = true;
		isVideoPlaying = video.IsPlaying;	
		video.PauseVideo();
	}
	
	public void OnPointerUp(PointerEventData data){
		if (isVideoPlaying){
			video.PlayVideo();
		}
		else {
			video.PauseVideo();
		}
		// This is cleared last, so LateUpdate starts moving the slider again only after playback
		// is restored.
		video.IsSeeking = false;
	}
	
	public void OnDrag(PointerEventData data){
		// Playback is resumed around the seek and paused again right after it.
		video.PlayVideo();
		if (slider == null)
			return;
		video.SeekPosition(Mathf.RoundToInt(slider.value));
		video.PauseVideo();
	}
	
	private Vector2 ClampToSlider(Vector2 position){
		Vector3[] corners = new Vector3[4];
		float clampX = Mathf.Clamp(position.x, corners[0].x, corners[2].x);
		float placeY = (corners[0].y - corners[2].y) / 2;
		return new Vector2(clampX, placeY);
	}
}
