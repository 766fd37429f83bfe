// Stand-in for Android's Build: the version is 28 unless ANDROID_SDK_INT says otherwise.
package android.os;

public class Build {
	public static class VERSION {
		public static final int SDK_INT = Integer.parseInt(System.getenv().getOrDefault("ANDROID_SDK_INT", "28"));
	}
}
