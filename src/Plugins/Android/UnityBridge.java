package pro.jazzy.lorvefen;

import android.content.Context;
import java.io.File;

// The app's Android plug-in: the storage folders that PreLoader chooses from, and the cache.
public class UnityBridge {

	public static File[] getExternalFilesDirsInUnity(Context context) {
		return context.getExternalFilesDirs(null);
	}

	public static File[] getExternalObbDirsInUnity(Context context) {
		return context.getObbDirs();
	}

	// Empties the app's cache folder.
	public static void deleteCache(Context context) {
		empty(context.getCacheDir());
	}

	private static void empty(File folder) {
		File[] files = folder.listFiles();
		if (files != null) {
			for (File file : files) {
				empty(file);
				file.delete();
			}
		}
	}
}
