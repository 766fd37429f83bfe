/*
 * Android startup step that extracts the chapter videos from the APK's assets into app storage
 * before the main scene loads. It picks a destination directory and its usable space according to
 * the SDK level. It estimates the space needed from the OBB or APK size minus any chapters already
 * there, then copies each missing chapter from twenty asset parts, advancing the progress slider.
 * The destination is saved under the "dir" PlayerPrefs key, which the video players read. Any
 * error shows a toast and quits after 3 s; otherwise the UnityBridge cache is cleared and scene 1
 * loads.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PreLoader : MonoBehaviour {

	public Slider slider;
	public bool splitObb;
	public GameObject info;

	private void Start () {
		StartCoroutine("CopyFile");
	}
	
	private IEnumerator CopyFile(){
		long externalSpace = -1;
		long requiredSpace = 0;
		string error = string.Empty;
		
		// The trailing underscore marks a file still being assembled, and the final name drops it.
		string[] basenames = new string[]{"chapter_1.mp4_", "chapter_2.mp4_", "chapter_3.mp4_"};
		
		//Copy file
		AndroidJavaClass versionClass = new AndroidJavaClass("android.os.Build$VERSION");
		int version = versionClass.GetStatic<int>("SDK_INT");
		
		AndroidJavaClass UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject context = UnityClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		string dir = Application.persistentDataPath + "/";
		
		// Above SDK level 18, the external files directories come from the UnityBridge class.
		if (version > 18){
			AndroidJavaClass enviClass = new AndroidJavaClass("android.os.Environment");
			bool isEmulated = enviClass.CallStatic<bool>("isExternalStorageEmulated");
			
			AndroidJavaClass unityBridge = new AndroidJavaClass("pro.jazzy.lorvefen.UnityBridge");
			AndroidJavaObject[] appDirs = unityBridge.CallStatic<AndroidJavaObject[]>("getExternalFilesDirsInUnity", context);
			
			if (appDirs != null){
				// With emulated storage and more than one directory, the second entry is used;
				// otherwise the first.
				if (isEmulated && appDirs.Length > 1){
					dir = appDirs[1].Call<string>("getPath");
					externalSpace = appDirs[1].Call<long>("getUsableSpace");
				}
				else{
					dir = appDirs[0].Call<string>("getPath");
					externalSpace = appDirs[0].Call<long>("getUsableSpace");
				}				
			}
			else{
				AndroidJavaObject appInternalDir = getInternalFilesDir(context);
				if (appInternalDir != null){
					dir = appInternalDir.Call<string>("getPath");
					externalSpace = appInternalDir.Call<long>("getUsableSpace");
				}			
			}
			
			// With a split OBB, the space needed is the size of the first file in the first OBB
			// directory.
			if (splitObb){
				AndroidJavaObject[] obbDirs = unityBridge.CallStatic<AndroidJavaObject[]>("getExternalObbDirsInUnity", context);
				if (obbDirs != null){
					AndroidJavaObject[] obbfiles = obbDirs[0].Call<AndroidJavaObject[]>("listFiles");
					if(obbfiles != null && obbfiles.Length > 0){
						requiredSpace = obbfiles[0].Call<long>("length");
					}
					else{
						Debug.Log("Cannot find obb file");
						error = "Cannot find obb file";
					}
				}
			}
		}
		else{
			AndroidJavaObject appDir = context.Call<AndroidJavaObject>("getFilesDir");
			if (appDir != null){
				dir = appDir.Call<string>("getPath");
				externalSpace = appDir.Call<long>("getUsableSpace");
			}
			else{
				AndroidJavaObject appInternalDir = getInternalFilesDir(context);
				if (appInternalDir != null){
					dir = appInternalDir.Call<string>("getPath");
					externalSpace = appInternalDir.Call<long>("getUsableSpace");
				}				
			}
			
			if (splitObb){
				AndroidJavaObject obbDir = context.Call<AndroidJavaObject>("getObbDir");
				AndroidJavaObject[] obbfiles = obbDir.Call<AndroidJavaObject[]>("listFiles");
				if(obbfiles != null && obbfiles.Length > 0){
					requiredSpace = obbfiles[0].Call<long>("length");
				}
				else{
					Debug.Log("Cannot find obb file");
					error = "Cannot find obb file";
				}
			}
		}
		
		// Without a split OBB the APK itself holds the assets, so its size is the estimate.
		if (!splitObb){
			AndroidJavaObject appInfo = context.Call<AndroidJavaObject>("getApplicationInfo");
			string path = appInfo.Get<string>("sourceDir");	
			AndroidJavaObject apk = new AndroidJavaObject("java.io.File", path);
			requiredSpace = apk.Call<long>("length");
		}
		
		// The directory is saved even when an error follows.
		PlayerPrefs.SetString("dir", dir);
		
		for(int i=0; i<basenames.Length; i++){
			// Remove drops the last character, so "chapter_1.mp4_" becomes "chapter_1.mp4".
			FileInfo info = new FileInfo(dir + "/" + basenames[i].Remove(basenames[i].Length-1));
			if(info != null && info.Exists){
				// Example: a 500 MB APK with a 150 MB chapter_1.mp4 already extracted needs 350
				// MB.
				requiredSpace -= info.Length;
			}
		}

		bool enoughSpace;
		
		// If no directory was found, externalSpace stays -1, so any non-negative requirement fails
		// here.
		if (requiredSpace > externalSpace){			
			enoughSpace = false;
			error = "Not enough space avalaible";
		}
		
		else{
			enoughSpace = true;
		}	

		int parts = 20;
		// With three files of 20 parts each, every part advances the slider by 1/60.
		float percentPerFilePart  = 1.0f / (basenames.Length * parts);
		
		if (enoughSpace){	
			for (int j = 0; j<basenames.Length; j++){
				// A finished file under its final name is skipped, so after an interrupted run
				// extraction resumes chapter by chapter.
				if (!File.Exists(dir + "/" + basenames[j].Remove(basenames[j].Length - 1))){
					for(int sub=0; sub<parts; sub++){
						// Parts are named like chapter_1.mp4_.0 through chapter_1.mp4_.19 and are
						// read from inside the APK through a jar:file URL.
						WWW unpackerWWW = new WWW("jar:file://" + Application.dataPath + "!/assets/" + basenames[j] + "." + sub);
						do{
						}while(!unpackerWWW.isDone);
						
						if(!string.IsNullOrEmpty(unpackerWWW.error)){
							Debug.Log("Error unpacking 'jar:file://" + Application.dataPath + "!/assets/" + basenames[j] + "'");
							error = "Failed to extract video file";
							// When a part fails, the partial file is deleted and the rest of this
							// chapter is skipped. The other chapters are still tried, and the
							// error then ends the run.
							if(File.Exists(dir + "/" + basenames[j])){
								File.Delete(dir + "/" + basenames[j]);
							}
							break;
						}
						
						// The first part creates or truncates the file and later parts append, so
						// the parts must be written in order.
						FileMode fMode = FileMode.Create;
						if (sub > 0){
							fMode = FileMode.Append;
						}
						
						Debug.Log(basenames[j] + " readed");
						
						// Write the bytes to internal data, under the part name until the video is whole
						using(FileStream stream = new FileStream(dir + "/" + basenames[j], fMode, FileAccess.Write)){
							stream.Write(unpackerWWW.bytes, 0, unpackerWWW.bytes.Length);
							stream.Close();
						}
						unpackerWWW.Dispose();
						
						slider.value += percentPerFilePart;
						yield return null;
					}
					if(File.Exists(dir + "/" + basenames[j])){
						// The rename happens only after all parts are written, so the final name
						// appears only on a complete file.
						File.Move(dir + "/" + basenames[j], dir + "/" + basenames[j].Remove(basenames[j].Length - 1));
					}
				}
			}
		}
		
		if (error != string.Empty){
			// Toasts must be created on the UI thread, so creation goes through runOnUiThread; the
			// 1 passed is Toast.LENGTH_LONG.
			context.Call ("runOnUiThread", new AndroidJavaRunnable(() => {
				AndroidJavaObject toast = new AndroidJavaClass("android.widget.Toast").CallStatic<AndroidJavaObject>("makeText", context, error, 1);
				toast.Call("show");
			}));
			yield return new WaitForSeconds(3);
			Application.Quit();
		}
		else{
			AndroidJavaClass unityBridge = new AndroidJavaClass("pro.jazzy.lorvefen.UnityBridge");
			unityBridge.CallStatic("deleteCache", context);
			Debug.Log(dir);
			yield return null;	
			// Loads the scene at build index 1.
			Application.LoadLevel(1);
		}

	}

	private AndroidJavaObject getInternalFilesDir(AndroidJavaObject jo){  
		return jo.Call<AndroidJavaObject>("getFilesDir");
	}

	
}
