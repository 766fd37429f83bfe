/*
 * Plays a video on this object's MediaPlayerCtrl as soon as it reports ready. When the video ends
 * or EndIntro is called, it stops and unloads the video, shows the background and canvas, and
 * hides the parent object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Intro : MonoBehaviour {

	public bool isInParts;
	public string fileName;
	private MediaPlayerCtrl intro;
	public GameObject canvas;
	public GameObject background;
	public GameObject mainCamera;
	private string dir;

	void Awake(){
		dir = PlayerPrefs.GetString("dir");
	}

	void OnEnable(){
		Debug.Log("fullscreen enabled");
		// Split videos live in the directory PreLoader saved under the "dir" key, so a file URL is
		// built from it. Otherwise fileName is loaded as set.
		if(isInParts){
			Debug.Log("file://" + dir + "/" + fileName);
			Debug.Log("file://" + Application.persistentDataPath + "/" + fileName);
			fileName = "file://" + dir + "/" + fileName;
		}
		
		intro = gameObject.GetComponent<MediaPlayerCtrl>();
		intro.Load(fileName);
	}

	void Update () {
		if (intro != null){
			// Play is issued on every frame the player stays READY, until its state moves on.
			if (intro.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY){
				intro.Play();
			}
			if (intro.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END){
				EndVideo();
			}
		}
	}

	public void EndIntro(GameObject introPanel){
		Destroy(introPanel);
		EndVideo();
	}

	private void EndVideo(){
		background.SetActive(true);
		canvas.SetActive(true);
		intro.Stop();
		intro.UnLoad();
		transform.parent.gameObject.SetActive(false);
	}
}
