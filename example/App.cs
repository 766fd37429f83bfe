// The start: does Unity's part, building the two scenes' objects with their inspector values and
// button bindings and running the frames, and turns each line of standard input into the viewer's input.
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class App {
	/// <summary>
	/// Each button's object and the action a click on it runs. Button fills it and scene 1 empties
	/// it first. A click picks the first entry whose object has the name and is active in the
	/// hierarchy.
	/// </summary>
	static readonly Dictionary<GameObject, Action> buttons = new Dictionary<GameObject, Action>();
	/// <summary>
	/// The fingers now down, in the order they went down, each with the one PointerEventData used
	/// for all its events. Each frame of a wait zeroes every delta.
	/// </summary>
	static readonly List<(string finger, PointerEventData data)> fingers = new List<(string, PointerEventData)>();
	/// <summary>
	/// Sprites carry only a name here, so whether a button shows on or off is read from the name of
	/// its Image's sprite.
	/// </summary>
	static readonly Sprite on = new Sprite { name = "on" }, off = new Sprite { name = "off" };

	public static void Main(string[] args) {
		if (args.Length != 1) {
			Console.WriteLine("usage: dotnet run --project example -- PHONE");
			return;
		}
		// Build must come first: it sets the paths and the scene list that LoadLevel indexes.
		Build(args[0]);
		Application.LoadLevel(0);
		// Stops at the end of input, or once something calls Application.Quit.
		for (string line; !Engine.quit && (line = Console.ReadLine()) != null; ) {
			Step(line);
		}
	}

	// The phone folder: base.apk, the internal, external and SD card folders, cache and obb.
	public static void Build(string phone) {
		phone = Path.GetFullPath(phone);
		Application.dataPath = Path.Combine(phone, "base.apk");
		Application.persistentDataPath = Path.Combine(phone, "external");
		Engine.scenes = new List<Action> { Scene0, Scene1 };
	}

	public static void Step(string line) {
		// Runs of spaces count as one. A blank line gives no words, so FirstOrDefault is null and
		// nothing happens.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Invariant culture, so 0.5 parses the same whatever the machine's locale.
		float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
		try {
			switch (w.FirstOrDefault()) {
				case null: break;
				case "wait":
					// Seconds become whole frames of 1/30 s, rounded: wait 0.5 runs 15 frames,
					// wait 0.1 runs three, and wait 0.01 runs none.
					for (int n = (int) Math.Round(F(1) / Time.deltaTime); n > 0 && !Engine.quit; n--) {
						Engine.Frame();
						// Zeroing after each frame means a drag's delta holds only the moves since
						// the last frame, however many touch lines came between.
						fingers.ForEach(f => f.data.delta = new Vector2(0, 0));
					}
					break;
				case "click": buttons.First(b => b.Key.name == w[1] && b.Key.activeInHierarchy).Value(); break;
				case "touch": Touch(w[1], w[2], new Vector2(F(3), F(4))); break;
				case "slider": Slide(w[1], F(2)); break;
				case "tilt": Input.gyro.attitude = new Quaternion(F(1), F(2), F(3), F(4)); break;
				// The engine clears the keys after each frame, so a key counts as pressed for the
				// next frame only.
				case "key": Input.keys.Add(Enum.Parse<KeyCode>(w[1])); break;
				case "show":
					foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy)) {
						Console.WriteLine(o.name + ": " + string.Join(", ", o.GetComponents<Component>().Where(c => c.GetType() != typeof(Transform))));
					}
					break;
				default: throw new ArgumentException("no such input");
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException) {
			Console.WriteLine($"cannot do '{line}': {e.Message}");
		}
	}

	// A finger on the touch area, as the event system hands it on: one PointerEventData a finger.
	static void Touch(string phase, string finger, Vector2 position) {
		// Only a FingerBehaviour on an active object is found, so touches fail while the player's
		// panel is hidden.
		FingerBehaviour area = GameObject.FindObjectOfType<FingerBehaviour>() ?? throw new InvalidOperationException("no touch area");
		// A down makes the finger's event. Later phases reuse it, and a finger that is not down
		// makes First throw.
		PointerEventData data = phase == "down" ? new PointerEventData { position = position } : fingers.First(f => f.finger == finger).data;
		if (phase == "down") {
			fingers.Add((finger, data));
		}
		// A down adds nothing. A drag from (500, 500) to (410, 590) adds (-90, 90).
		data.delta += position - data.position;
		data.position = position;
		// Only the earliest finger still down drives Input.mousePosition.
		if (fingers[0].data == data) {
			Input.mousePosition = position;
		}
		switch (phase) {
			case "down": area.OnPointerDown(data); break;
			case "drag": area.OnDrag(data); break;
			// The finger is dropped before OnPointerUp runs, so during it the list holds only the
			// fingers still down.
			case "up": fingers.RemoveAll(f => f.data == data); area.OnPointerUp(data); break;
			default: throw new ArgumentException("down, drag or up");
		}
	}

	// The timeline's knob at a value.
	static void Slide(string phase, float value) {
		SliderButton timeline = GameObject.FindObjectOfType<SliderButton>() ?? throw new InvalidOperationException("no timeline");
		// The slider's value is set, and clamped to 0..maxValue, before the handler runs. The
		// events carry no position.
		timeline.GetComponent<Slider>().value = value;
		switch (phase) {
			case "down": timeline.OnPointerDown(new PointerEventData()); break;
			case "drag": timeline.OnDrag(new PointerEventData()); break;
			case "up": timeline.OnPointerUp(new PointerEventData()); break;
			default: throw new ArgumentException("down, drag or up");
		}
	}

	static GameObject Make(string name, GameObject parent, bool active, params Type[] types) {
		GameObject o = new GameObject(name, types);
		// While a scene is built, the engine holds back Awake and OnEnable until the whole scene
		// exists, so parenting and activity set after construction still count from the start.
		o.transform.parent = parent?.transform;
		o.SetActive(active);
		return o;
	}

	static T Make<T>(string name, GameObject parent, bool active = true) where T : Component {
		return Make(name, parent, active, typeof(T)).GetComponent<T>();
	}

	static SpriteSwapper Button(string name, GameObject parent, Action<SpriteSwapper> click) {
		GameObject o = Make(name, parent, true, typeof(Image), typeof(SpriteSwapper));
		SpriteSwapper swapper = o.GetComponent<SpriteSwapper>();
		swapper.switchOn = on;
		swapper.switchOff = off;
		// Every button starts showing on; the camera buttons change this afterwards.
		o.GetComponent<Image>().sprite = on;
		// The action gets the button's own swapper, so it can flip its own sprite.
		buttons[o] = () => click(swapper);
		return swapper;
	}

	static GameObject Outro(string name, GameObject parent, IxtavanVideoController videoController, GameObject menu) {
		OutroSplash outro = Make<OutroSplash>(name, parent, false);
		outro.videoController = videoController;
		outro.menu = menu;
		// The splashes are named after the outro, such as outroSplash1 and outroSplash2.
		outro.splashes = new[] { Make<RawImage>(name + "Splash1", outro.gameObject), Make<RawImage>(name + "Splash2", outro.gameObject) };
		return outro.gameObject;
	}

	// Scene 0: unpacking the chapters.
	static void Scene0() {
		Make<PreLoader>("preLoader", null).slider = Make<Slider>("progress", null);
	}

	// Scene 1: the intro, the menu over the background video, the 360° player and the perspectives player.
	static void Scene1() {
		// The previous scene's objects are destroyed by now, so entries pointing at them are
		// dropped.
		buttons.Clear();
		fingers.Clear();
		GameObject canvas = Make("canvas", null, true);
		FadeScreen fade = Make("fade", canvas, true, typeof(Image), typeof(FadeScreen)).GetComponent<FadeScreen>();
		// Fully transparent, so nothing is covered until a fade runs.
		fade.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);

		GameObject background = Make("background", null, false);
		MediaPlayerCtrl backgroundVideo = Make<MediaPlayerCtrl>("backgroundVideo", background);
		backgroundVideo.m_strFileName = "background.mp4";
		backgroundVideo.m_bLoop = backgroundVideo.m_bAutoPlay = true;
		MenuController menu = Make<MenuController>("menu", canvas, false);
		menu.backgroundVideo = backgroundVideo;
		menu.fade = fade;

		GameObject intro = Make("intro", null, true);
		Intro introVideo = Make("introVideo", intro, true, typeof(MediaPlayerCtrl), typeof(Intro)).GetComponent<Intro>();
		introVideo.fileName = "intro.mp4";
		// The intro's canvas field gets the menu object.
		introVideo.canvas = menu.gameObject;
		introVideo.background = background;
		GameObject introPanel = Make("introPanel", intro, true);
		Button("skip", introPanel, s => introVideo.EndIntro(introPanel));

		GameObject camera = Make("camera", null, false, typeof(Camera), typeof(GyroController), typeof(IxtavanVideoController));
		GyroController gyro = camera.GetComponent<GyroController>();
		IxtavanVideoController vid = camera.GetComponent<IxtavanVideoController>();
		vid.enabled = false;
		menu.vid = vid;
		vid.video1 = Make("sphere", null, false, typeof(MeshFilter), typeof(SphereFlip), typeof(MediaPlayerCtrl)).GetComponent<MediaPlayerCtrl>();
		Mesh sphere = vid.video1.GetComponent<MeshFilter>().mesh;
		// Four points are enough for SphereFlip's test, which expects (1, 0, 0) to become (-1, 0,
		// 0), (-1, -1, -1) to become (1, 1, 1), and uv (0.25, 1) to become (0.75, 1).
		sphere.vertices = new[] { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1), new Vector3(-1, -1, -1) };
		sphere.uv = new[] { new Vector2(0, 0), new Vector2(0.25f, 1), new Vector2(0.5f, 0), new Vector2(1, 0.5f) };
		vid.fade = fade;
		vid.menu = menu.gameObject;
		vid.loader = Make("loader", canvas, false);
		vid.videoPanel = Make("videoPanel", canvas, false);
		// A RectTransform among the types replaces the default Transform; the tap test reads its
		// anchoredPosition.
		PanelManager panel = Make("controls", vid.videoPanel, true, typeof(RectTransform), typeof(PanelManager)).GetComponent<PanelManager>();
		// The tests expect anchoredPosition.y to be -150 when the controls are hidden and 0 when
		// shown.
		panel.yPosition = -150f;
		panel.settings = Make("settings", panel.gameObject, true);
		vid.playButton = Button("play", panel.settings, s => vid.PlayPauseVideo());
		Button("mute", panel.settings, s => { vid.Mute(); s.SwapSprite(); });
		Button("gyro", panel.settings, s => { gyro.GyroActivation(); s.SwapSprite(); });
		panel.closeImage = Button("close", panel.gameObject, s => vid.Close()).GetComponent<Image>();
		vid.slider = Make("timeline", vid.videoPanel, true, typeof(Slider), typeof(SliderButton)).GetComponent<Slider>();
		vid.slider.GetComponent<SliderButton>().video = vid;
		FingerBehaviour touch = Make<FingerBehaviour>("touch", vid.videoPanel);
		touch.bottomControlPanel = panel;
		touch.gyro = gyro;
		vid.outro = Outro("outro", canvas, vid, menu.gameObject);

		VideoController perspectives = Make<VideoController>("perspectivesPlayer", null);
		perspectives.enabled = false;
		perspectives.video1 = Make<MediaPlayerCtrl>("perspectivesSphere", perspectives.gameObject, false);
		perspectives.menu = menu;
		perspectives.fade = fade;
		// The perspectives test finds the canvas hidden during this outro and the menu shown after
		// it.
		perspectives.outro = Outro("perspectivesOutro", perspectives.gameObject, vid, canvas);
		perspectives.videoPanel = Make("perspectivesPanel", canvas, false);
		perspectives.slider = Make<Slider>("perspectivesTimeline", perspectives.videoPanel);
		perspectives.playButton = Button("perspectivesPlay", perspectives.videoPanel, s => perspectives.PlayPauseVideo());
		Button("perspectivesMute", perspectives.videoPanel, s => { perspectives.Mute(); s.SwapSprite(); });
		Button("perspectivesClose", perspectives.videoPanel, s => perspectives.Close());
		ButtonPool cameras = Make<ButtonPool>("cameras", perspectives.videoPanel);
		cameras.buttons = new SpriteSwapper[3];
		for (int i = 0; i < 3; i++) {
			// A copy for each pass is needed because all the lambdas share the loop's i. Capturing
			// i would make every button ask for camera 4 and ActivateButton(3).
			int part = i + 1;
			cameras.buttons[i] = Button("camera" + part, cameras.gameObject, s => { perspectives.ChangeCamera(part); cameras.ActivateButton(part - 1); });
			cameras.buttons[i].GetComponent<Image>().sprite = i == 0 ? on : off;
		}
		perspectives.cameraButton = cameras;

		for (int i = 1; i <= 3; i++) {
			// Declared inside the loop, so each button keeps its own file, chapter_1.mp4 to
			// chapter_3.mp4.
			string chapter = "chapter_" + i + ".mp4";
			Button("chapter" + i, menu.gameObject, s => menu.StartVideo(chapter));
		}
		// Enabling the controller makes the engine send it OnEnable, and from the next frame on
		// its Start and updates.
		Button("perspectives", menu.gameObject, s => {
			menu.gameObject.SetActive(false);
			perspectives.videoPanel.SetActive(true);
			perspectives.enabled = true;
		});
	}
}
