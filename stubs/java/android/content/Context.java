// Stand-in for Android's Context: the app's folders in the phone folder (the system property phone).
package android.content;

import android.content.pm.ApplicationInfo;
import java.io.File;

public class Context {
	final String phone = System.getProperty("phone");

	File folder(String name) {
		File folder = new File(phone, name);
		folder.mkdirs();
		return folder;
	}

	public File getFilesDir() {
		return folder("files");
	}

	public File getCacheDir() {
		return folder("cache");
	}

	public File getObbDir() {
		return folder("obb");
	}

	public File[] getObbDirs() {
		return new File[]{getObbDir()};
	}

	// The primary external folder, then the SD card's when the phone has one.
	public File[] getExternalFilesDirs(String type) {
		File card = new File(phone, "sdcard");
		return card.isDirectory() ? new File[]{folder("external"), card} : new File[]{folder("external")};
	}

	public ApplicationInfo getApplicationInfo() {
		ApplicationInfo info = new ApplicationInfo();
		info.sourceDir = new File(phone, "base.apk").getPath();
		return info;
	}
}
