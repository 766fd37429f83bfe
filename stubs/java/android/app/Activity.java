// Stand-in for Android's Activity: the UI thread is this one.
package android.app;

public class Activity extends android.content.Context {
	public void runOnUiThread(Runnable action) {
		action.run();
	}
}
