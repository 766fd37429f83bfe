/*
 * Lights one button in a group: every SpriteSwapper gets its off sprite, then the chosen index
 * gets its on sprite. An index past the end changes nothing.
 */
using UnityEngine;

public class ButtonPool : MonoBehaviour {

	public SpriteSwapper[] buttons;

	public void ActivateButton(int buttonNumber){
		if (buttonNumber < buttons.Length){
			for (int i=0; i<buttons.Length; i++){
				buttons[i].ActiveSprite.sprite = buttons[i].switchOff;
			}
			buttons[buttonNumber].ActiveSprite.sprite = buttons[buttonNumber].switchOn;
		}
	}
	
}
