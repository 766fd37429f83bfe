// Stand-in for the Unity engine: objects, their life cycle, coroutines, frames, scenes and the
// phone's input, as far as the scripts call them. Nothing is drawn.
using System.Collections;
using System.IO.Compression;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		public static void Destroy(Object obj) {
			((GameObject) obj).destroyed = true;
			Engine.Refresh();
		}

		// Like Unity's: an object of type T on an active object.
		public static T FindObjectOfType<T>() {
			return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).FirstOrDefault();
		}
	}

	public class GameObject : Object {
		readonly List<Component> components = new List<Component>();
		internal bool destroyed;
		bool self = true;
		public Transform transform;

		public GameObject(string name, params Type[] types) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			foreach (Type type in types) {
				Component c = (Component) Activator.CreateInstance(type);
				c.gameObject = this;
				if (c is Transform t) {
					components.Remove(transform);
					transform = t;
				}
				components.Add(c);
			}
			Engine.objects.Add(this);
			Engine.Refresh();
		}

		public GameObject gameObject => this;
		public bool activeSelf => self;
		public bool activeInHierarchy => !destroyed && self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			self = value;
			Engine.Refresh();
		}

		public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public override string ToString() => GetType().Name;
	}

	public class Transform : Component {
		public Transform parent;
		public Quaternion rotation = Quaternion.identity;
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
		public override string ToString() => "anchoredPosition " + anchoredPosition;
	}

	public class Behaviour : Component {
		bool on = true;
		public bool enabled {
			get { return on; }
			set { on = value; Engine.Refresh(); }
		}
	}

	public class MonoBehaviour : Behaviour {
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal bool awoken, live, started;
		internal readonly List<Coroutine> routines = new List<Coroutine>();

		// Calls a message such as Update by name, as Unity does, and logs what it throws.
		internal void Send(string message) {
			try {
				GetType().GetMethod(message, Any, Type.EmptyTypes)?.Invoke(this, null);
			}
			catch (TargetInvocationException e) {
				Debug.Log(e.InnerException);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);

		public Coroutine StartCoroutine(string methodName, object value = null) {
			MethodInfo method = GetType().GetMethod(methodName, Any);
			return Run((IEnumerator) method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }), methodName);
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in routines.Where(c => c.name == methodName)) {
				c.done = true;
			}
		}

		Coroutine Run(IEnumerator routine, string methodName) {
			Coroutine c = new Coroutine { routine = routine, name = methodName };
			routines.Add(c);
			c.Step();
			return c;
		}
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		int frame = -1;
		object wait;

		// Runs to the next yield unless it waits: for the next frame, a time, or another coroutine.
		internal void Step() {
			if (done || frame == Engine.frame || wait is Coroutine c && !c.done || wait is float t && Time.time < t) {
				return;
			}
			frame = Engine.frame;
			try {
				done = !routine.MoveNext() || done;
			}
			catch (Exception e) {
				Debug.Log(e);
				done = true;
			}
			// A WaitForEndOfFrame is kept like null, so the coroutine resumes in the next frame's
			// pass. Unity resumes it at the end of the same frame.
			wait = done ? null : routine.Current is WaitForSeconds s ? Time.time + s.seconds : routine.Current;
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame { }

	// The host's side: the scenes by build index, the objects of the loaded one, and the frames.
	public static class Engine {
		public static List<Action> scenes = new List<Action>();
		public static List<GameObject> objects = new List<GameObject>();
		public static int frame;
		public static bool quit;
		static bool building;

		static MonoBehaviour[] All() => objects.ToArray().SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();

		// Sends Awake, OnEnable and OnDisable where activity has changed, and stops the coroutines of inactive objects.
		internal static void Refresh() {
			if (building) {
				return;
			}
			foreach (MonoBehaviour b in All()) {
				if (b.gameObject.activeInHierarchy && !b.awoken) {
					b.awoken = true;
					b.Send("Awake");
				}
				if (!b.gameObject.activeInHierarchy) {
					b.routines.Clear();
				}
				if (b.live != (b.enabled && b.gameObject.activeInHierarchy)) {
					b.live = !b.live;
					b.Send(b.live ? "OnEnable" : "OnDisable");
				}
			}
		}

		public static void Load(int index) {
			objects.ForEach(o => o.destroyed = true);
			Refresh();
			objects.Clear();
			building = true;
			scenes[index]();
			building = false;
			Refresh();
		}

		public static void Frame() {
			frame++;
			foreach (MonoBehaviour b in All()) {
				if (b.live && !b.started) {
					b.started = true;
					b.Send("Start");
				}
			}
			foreach (MonoBehaviour b in All()) {
				if (b.live && b.started) b.Send("Update");
			}
			foreach (MonoBehaviour b in All()) {
				foreach (Coroutine c in b.routines.ToArray()) c.Step();
				b.routines.RemoveAll(c => c.done);
			}
			foreach (MonoBehaviour b in All()) {
				if (b.live && b.started) b.Send("LateUpdate");
			}
			Input.keys.Clear();
		}
	}

	public static class Application {
		public static string dataPath, persistentDataPath;
		public static string streamingAssetsPath => "jar:file://" + dataPath + "!/assets";
		public static void Quit() => Engine.quit = true;
		public static void LoadLevel(int index) => Engine.Load(index);
	}

	public static class Time {
		/// <summary>
		/// Every frame lasts a fixed 1/30 s and time counts frames. In Unity, deltaTime is measured
		/// each frame.
		/// </summary>
		public const float deltaTime = 1f / 30;
		public static float time => Engine.frame * deltaTime;
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static Gyroscope gyro = new Gyroscope();
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
	}

	public class Gyroscope {
		public Quaternion attitude = Quaternion.identity;
		public bool enabled;
	}

	public static class SystemInfo {
		public static bool supportsGyroscope => true;
	}

	public static class Screen {
		public static int width = 1920, height = 1080;
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		/// <summary>
		/// Any camera on an active object, with no tag check; Unity returns the first enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main => FindObjectOfType<Camera>();
		public override string ToString() => $"rotation {transform.rotation.eulerAngles} fieldOfView {fieldOfView:F1}";
	}

	public class Sprite : Object {
		public override string ToString() => name;
	}

	public class Mesh {
		Vector3[] v = new Vector3[0];
		Vector2[] u = new Vector2[0];
		public Vector3[] vertices { get { return (Vector3[]) v.Clone(); } set { v = (Vector3[]) value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[]) u.Clone(); } set { u = (Vector2[]) value.Clone(); } }
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Values live only in this process's memory; Unity saves them on the device.
		/// </summary>
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public static string GetString(string key) => values.GetValueOrDefault(key, "");
		public static void SetString(string key, string value) => values[key] = value;
	}

	// Reads a file:// path or a jar:file://APK!/ENTRY entry at once.
	public class WWW : IDisposable {
		public byte[] bytes;
		public string error;
		/// <summary>
		/// The file is read in the constructor and is done at once; Unity's WWW downloads in the
		/// background.
		/// </summary>
		public bool isDone => true;

		public WWW(string url) {
			try {
				string[] jar = url.Replace("jar:file://", "").Split("!/");
				if (jar.Length == 1) {
					bytes = File.ReadAllBytes(url.Replace("file://", ""));
				}
				else {
					using ZipArchive apk = ZipFile.OpenRead(jar[0]);
					using MemoryStream data = new MemoryStream();
					(apk.GetEntry(jar[1]) ?? throw new FileNotFoundException(url)).Open().CopyTo(data);
					bytes = data.ToArray();
				}
			}
			catch (IOException e) {
				error = e.Message;
			}
		}

		public void Dispose() => bytes = null;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		/// <summary>
		/// The scene is replaced within the call; Unity loads it in a later frame.
		/// </summary>
		public static void LoadScene(int index) => Engine.Load(index);
	}
}
