/*
 * Plays a chapter video from the extracted directory and drives its UI. Enabling the component
 * loads the file named through FileName, or only resets the gyro if the player is already ready.
 * WaitForLoading then starts playback, sizes the slider and fades the screen in. Each frame the
 * slider follows playback until the last outroTime milliseconds, when the outro appears;
 * SliderButton sets IsSeeking to pause this tracking. Disabling the component, which END, Close or
 * OutroSplash trigger, hides the video and panels and deactivates this GameObject.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IxtavanVideoController : MonoBehaviour {

	public MediaPlayerCtrl video1;
	private string fileName = string.Empty;
	private string dir = string.Empty;
	private int duration;
	private int position;
	private bool isSeeking;
	public Slider slider;
	public GameObject outro;
	public GameObject menu;
	public GameObject videoPanel;
	public SpriteSwapper playButton;
	public FadeScreen fade;
	public GameObject loader;
	private bool mute;
	private int outroTime = 6000;
	private GyroController gyro;

	public string FileName{
		set{fileName = value;}
	}
	
	public bool IsSeeking{
		get{return isSeeking;}
		set{isSeeking = value;}
	}
	
	public bool IsPlaying{
		get{
			return video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
		}
	}

	void Awake(){
		dir = PlayerPrefs.GetString("dir");
		gyro = gameObject.GetComponent<GyroController>();
	}
	
	void OnEnable () {
		Debug.Log("video controller enabled");
		video1.gameObject.SetActive(true);
		// Outro lengths are in milliseconds: 17 s for chapter 2 and 6 s for the rest.
		if(fileName == "chapter_2.mp4"){
			outroTime = 17000;
		}
		else{
			outroTime = 6000;
		}
		// if we are waking the scene, we don't need to prepare the video
		if(video1.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.READY){
			PrepareVideo();
		}
		else{
			gyro.GyroReset();
		}
	}
	
	void OnDisable(){
		Debug.Log("video controller disabled");
		video1.gameObject.SetActive(false);
		playButton.ActiveSprite.sprite = playButton.switchOn;
		videoPanel.SetActive(false);
		gameObject.SetActive(false);
	}
	
	private void PrepareVideo(){
		loader.SetActive(true);
		isSeeking = false;
		Debug.Log("loading video: file://" + dir + "/" + fileName);
		video1.Load("file://" + dir + "/" + fileName);
		StartCoroutine("WaitForLoading");
	}
	
	void LateUpdate () {
		// This is skipped while seeking, so the slider isn't moved under the user's finger.
		if (video1.GetCurrentState () == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING && !isSeeking){
			position = video1.GetSeekPosition();
			// Example: a 120000 ms video with a 6000 ms outro shows the outro from position 114000
			// onward, and this repeats every frame after that.
			if(duration - position <= outroTime){
				gyro.GyroOff();
				videoPanel.SetActive(false);
				outro.SetActive(true);
			}
			slider.value = position;
		}
		if(video1.GetCurrentState () == MediaPlayerCtrl.MEDIAPLAYER_STATE.END){
			Debug.Log("stop video");
			gyro.GyroOff();
			video1.Stop();
			video1.UnLoad();
			// This covers a video that reaches its end without passing the outro check.
			if(!outro.activeSelf){
				outro.SetActive(true);
			}
			// Setting enabled to false triggers OnDisable, which hides the video and deactivates
			// this object.
			enabled = false;
		}
		if (Input.GetKeyDown(KeyCode.Escape)){
			Close();
		}
	}
	
	public void PlayPauseVideo(){
		if(video1 != null){
			if(video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING){
				video1.Pause();
				playButton.ActiveSprite.sprite = playButton.switchOff;
			}
			else if (video1.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY){
				video1.Play();
				playButton.ActiveSprite.sprite = playButton.switchOn;
			}
		}
	}
	
	public void PlayVideo(){
		if(video1 != null){
			if(video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY || video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
				video1.Play();
		}
	}
	
	public void PauseVideo(){
		if(video1 != null){
			if(video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
				video1.Pause();
		}
	}
	
	public void SeekPosition(int pos){
		if(video1 != null)
			video1.SeekTo(pos);
	}
	
	public void Mute(){
		if(video1 != null){
			if(mute)
				video1.SetVolume(1.0f);
			else
				video1.SetVolume(0f);
		}
		// The flag flips even when there is no player.
		mute = !mute;
	}
	
	public void Close(){
		gyro.GyroOff();
		video1.Stop();
		video1.UnLoad();
		menu.SetActive(true);
		// Disabling the component runs the teardown in OnDisable.
		enabled = false;
	}
	
	private IEnumerator WaitForLoading(){
		while(video1.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.READY){
			yield return null;
		}
		video1.Play();
		video1.SetVolume (1.0f);
		duration = video1.GetDuration();
		// The slider ends where the outro begins, matching the check in LateUpdate.
		slider.maxValue = duration - outroTime;
		yield return StartCoroutine(fade.FadeIn());
		loader.SetActive(false);
		videoPanel.SetActive(true);
		// Recalibrates the gyro from its reset heading once playback is visible.
		gyro.GyroReset();
	}
	
	private int RoundTo3Div(int number){
		while ((number % 3) != 0 ){
			number++;
		}
		return number;
	}
}
