/*
 * Shows a sequence of splash images after a video. Each image is reset to transparent on enable,
 * then they fade in one after another, each over fadeTime and held for holdTime. With three images
 * and the default 1.5 s values this takes 9 s. Afterwards the video controller is disabled and the
 * menu is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class OutroSplash : MonoBehaviour {

	public IxtavanVideoController videoController;
	public GameObject menu;
	public RawImage[] splashes;
	public float fadeTime = 1.5f;
	public float holdTime = 1.5f;
	
	void OnEnable(){
		for (int i=0; i<splashes.Length; i++){
			splashes[i].color = new Color(1f, 1f, 1f , 0f);
		}
		StartCoroutine("OutroCountdown");
	}
	
	private IEnumerator OutroCountdown(){		
		int i = 0;
		while (i < splashes.Length){
	        float timer = 0;
	        while (timer < fadeTime){
	            timer += Time.deltaTime;
	            splashes[i].color = Color.Lerp(new Color(1f, 1f, 1f , 0f), new Color(1f, 1f, 1f, 1f), timer / fadeTime);
	            yield return null;
	        }
	        timer = 0;
	        while (timer < holdTime){
	            timer += Time.deltaTime;
	            yield return null;
	        }i++;
		}
		End();
	}

	private void End(){
		videoController.enabled = false;
		gameObject.SetActive(false);
		menu.SetActive(true);
	}
}
