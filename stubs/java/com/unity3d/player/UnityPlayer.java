// Stand-in for Unity's UnityPlayer on Android: the app's activity.
package com.unity3d.player;

public class UnityPlayer {
	public static final android.app.Activity currentActivity = new android.app.Activity();
}
