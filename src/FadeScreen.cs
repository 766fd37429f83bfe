/*
 * Fades this object's Image between clear and opaque black over fadeTime seconds. FadeOut and
 * FadeIn return coroutines for StartCoroutine that set one colour each frame. screen comes from
 * Awake, which must run first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeScreen : MonoBehaviour {

	public float fadeTime = 1f;
	private Image screen;

	void Awake(){
		screen = gameObject.GetComponent<Image>();
	}

	public IEnumerator FadeOut(){
		return Fade(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f));
	}

	public IEnumerator FadeIn(){
		return Fade(new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f));
	}

	private IEnumerator Fade(Color from, Color to){
		float timer = 0;
		while (timer < fadeTime){
			timer += Time.deltaTime;
			screen.color = Color.Lerp(from, to, timer / fadeTime);
			yield return null;
		}
	}
}
