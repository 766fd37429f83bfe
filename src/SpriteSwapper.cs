/*
 * Holds an on and an off sprite for this object's Image. SwapSprite toggles between them, and any
 * other sprite becomes the on sprite. Unless it is set, ActiveSprite is null until Start fetches
 * the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwapper : MonoBehaviour {

	public Sprite switchOn;
	public Sprite switchOff;
	private Image activeSprite;
	
	public Image ActiveSprite{
		get{return activeSprite;}
		set{activeSprite = value;}
	}
	
	// Use this for initialization
	void Start () {
		activeSprite = gameObject.GetComponent<Image>();
	}
	
	public void SwapSprite(){
		if (activeSprite.sprite == switchOn)
			activeSprite.sprite = switchOff;
		else
			activeSprite.sprite = switchOn;
	}
}
