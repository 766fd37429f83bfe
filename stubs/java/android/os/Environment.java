// Stand-in for Android's Environment: the primary external storage is emulated.
package android.os;

public class Environment {
	public static boolean isExternalStorageEmulated() {
		return true;
	}
}
