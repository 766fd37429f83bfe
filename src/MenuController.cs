/*
 * Shows the main menu over a background video and starts chapters. StartVideo passes the file name
 * to the video controller, then stops and hides the background. After the screen fades out, it
 * enables the controller, which loads that file, and then hides the menu itself. Escape quits the
 * app.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuController : MonoBehaviour {
	public IxtavanVideoController vid;
	public FadeScreen fade;
	public MediaPlayerCtrl backgroundVideo;

	void OnEnable(){
		Debug.Log("menu enabled");
		backgroundVideo.transform.parent.gameObject.SetActive(true);
		backgroundVideo.Play();
	}

	void Update(){
		if (Input.GetKeyDown(KeyCode.Escape)){
			Application.Quit();
		}
	}

	public void StartVideo(string videoName){
		Debug.Log("start video");
		vid.FileName = videoName;
		backgroundVideo.Stop();
		Debug.Log("undload");
		vid.gameObject.SetActive(true);
		Debug.Log("maincamera activated");
		backgroundVideo.transform.parent.gameObject.SetActive(false);
		Debug.Log("background deactivated");
		Debug.Log(vid.gameObject.name);
		StartCoroutine("LaunchVideo");
	}
	
	private IEnumerator LaunchVideo(){
		yield return StartCoroutine(fade.FadeOut());
		// Enabling the controller runs its OnEnable, which reads the file name set in StartVideo.
		vid.enabled = true;
		Debug.Log("enabled");
		gameObject.SetActive(false);
	}

}
