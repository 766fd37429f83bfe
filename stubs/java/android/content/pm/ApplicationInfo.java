// Stand-in for Android's ApplicationInfo.
package android.content.pm;

public class ApplicationInfo {
	public String sourceDir;
}
