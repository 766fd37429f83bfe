/*
 * Slides the bottom control panel between y = 0 (shown) and yPosition (hidden), fading the close
 * image with it. Enabling shows the panel and starts a 3 s countdown that hides it. ShowSwitcher,
 * called on a tap, toggles the state and cancels any slide or countdown in progress. Settings and
 * the close image are deactivated only after a hide finishes, and the countdown restarts after
 * each show.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PanelManager : MonoBehaviour {

	private RectTransform panelRect;
	private bool isSwitcherHidden = false;
	public GameObject settings;
	public Image closeImage;
	public float yPosition;

	void Awake(){
		panelRect = (RectTransform) transform;
	}

	void OnEnable(){
		isSwitcherHidden = false;
		settings.gameObject.SetActive(true);
		SetMenuState(true);
		panelRect.anchoredPosition = new Vector2(panelRect.anchoredPosition.x, 0f);
		closeImage.color = new Color(1f, 1f, 1f, 1f);
		StartCoroutine("Countdown");
	}

	public void ShowSwitcher(){
		isSwitcherHidden = !isSwitcherHidden;
		Vector2 pos;
		if (isSwitcherHidden) {
			// pos packs the slide: x holds the current y as the start, and y holds the target.
			pos = new Vector2(panelRect.anchoredPosition.y, yPosition);
		}
		else {
			pos = new Vector2(panelRect.anchoredPosition.y, 0);
			SetMenuState(true);
		}
		// Both coroutines were started by name, so they can be stopped by name. This keeps an old
		// slide or countdown from acting after the toggle.
		StopCoroutine("ShowHide");
		StopCoroutine("Countdown");
		StartCoroutine("ShowHide", pos);
	}
	
	private IEnumerator ShowHide(Vector2 pos){
		float time = 0f;
		Color fadeTo;
		Color fadeFrom = closeImage.color;		
		while (panelRect.anchoredPosition.y != pos.y){
			// Multiplying time by 2 makes each slide take 0.5 s. Once the factor reaches 1, Lerp
			// returns exactly pos.y and the loop ends.
			panelRect.anchoredPosition = new Vector2(panelRect.anchoredPosition.x, Mathf.Lerp(pos.x, pos.y, time *2));
			// Alpha is 0 when the target is yPosition and 1 when the target is 0. For example,
			// with yPosition -200, hiding fades to 0 and showing fades to 1.
			fadeTo = new Color(1f, 1f, 1f, Mathf.Abs(pos.y - yPosition) / Mathf.Abs(yPosition));
			closeImage.color = Color.Lerp(fadeFrom, fadeTo, time *2);
			time += Time.deltaTime;
			yield return null;
		}
		if (isSwitcherHidden){
			SetMenuState(false);
		}
		else{
			StartCoroutine("Countdown");
		}
		yield return null;
	}

	private IEnumerator Countdown(){
		float time = 0f;
		while (time < 3f){
			time += Time.deltaTime;
			yield return null;
		}
		if (!isSwitcherHidden){
			ShowSwitcher();
		}
	}

	private void SetMenuState(bool show){
		settings.SetActive(show);
		closeImage.gameObject.SetActive(show);
	}

}
