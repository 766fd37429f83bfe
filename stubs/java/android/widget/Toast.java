// Stand-in for Android's Toast: show prints the text.
package android.widget;

public class Toast {
	final CharSequence text;

	Toast(CharSequence text) {
		this.text = text;
	}

	public static Toast makeText(android.content.Context context, CharSequence text, int duration) {
		return new Toast(text);
	}

	public void show() {
		System.out.println("Toast: " + text);
	}
}
