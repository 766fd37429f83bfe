/*
 * Drives the app end to end through App.Step, with the same text lines the console takes, against
 * a throwaway phone folder. The phone's APK holds tiny MP4s that carry only an mvhd duration. Each
 * test builds a phone with Phone, loads a scene, then runs wait, click, touch, key and slider
 * lines. It checks which objects are active, the video states, fades, slider values and camera
 * angles. The engine, PlayerPrefs and input are static, so the tests run one at a time and each
 * starts from a fresh phone and a freshly loaded scene.
 */
using System.Buffers.Binary;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MediaPlayerCtrl.MEDIAPLAYER_STATE;

// The tests share one engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests {
	// The start of an MP4: an mvhd box with a timescale of 1000, then filler.
	static byte[] Mp4(int seconds) {
		// 200 bytes, which Phone cuts into 20 parts of 10.
		byte[] data = Enumerable.Range(0, 200).Select(i => (byte) (i * 7)).ToArray();
		"mvhd"u8.CopyTo(data.AsSpan(4));
		// Version 0, so the player reads a 32-bit timescale at offset 20 and a 32-bit duration at
		// offset 24. For 30 s that gives 30000 × 1000 / 1000 = 30000 ms.
		data[8] = 0;
		BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(20), 1000);
		BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(24), seconds * 1000);
		return data;
	}

	/// <summary>
	/// Chapter 2 lasts 30 s, the others 20 s.
	/// </summary>
	static byte[] Chapter(int n) => Mp4(n == 2 ? 30 : 20);

	// A phone whose APK holds the intro, the background and each chapter in 20 parts.
	static string Phone(string missing = null) {
		string phone = Directory.CreateTempSubdirectory().FullName;
		using (ZipArchive apk = ZipFile.Open(Path.Combine(phone, "base.apk"), ZipArchiveMode.Create)) {
			void Add(string name, byte[] data) {
				if (name != missing) {
					using Stream entry = apk.CreateEntry("assets/" + name).Open();
					entry.Write(data);
				}
			}
			Add("intro.mp4", Mp4(2));
			Add("background.mp4", Mp4(4));
			for (int n = 1; n <= 3; n++) {
				// Part k holds bytes 10k to 10k + 9 and is named chapter_N.mp4_.k; the part named
				// by missing is left out.
				for (int part = 0; part < 20; part++) Add($"chapter_{n}.mp4_.{part}", Chapter(n)[(part * 10)..(part * 10 + 10)]);
			}
		}
		// Points the app at this phone and clears quit, which an earlier test may have set.
		App.Build(phone);
		Engine.quit = false;
		return phone;
	}

	// Scene 1 with the chapters and the perspectives video already in the external folder.
	static void Scene1() {
		string external = Directory.CreateDirectory(Path.Combine(Phone(), "external")).FullName;
		// Written as if already unpacked, with dir pointing at them, so scene 1 loads without
		// scene 0.
		for (int n = 1; n <= 3; n++) File.WriteAllBytes(Path.Combine(external, $"chapter_{n}.mp4"), Chapter(n));
		File.WriteAllBytes(Path.Combine(external, "glued_converted.mp4"), Mp4(30));
		PlayerPrefs.SetString("dir", external);
		Application.LoadLevel(1);
	}

	static void Menu() {
		Scene1();
		Run("click skip");
	}

	// Chapter 1 about 1.1 s in, with the controls just shown.
	static void Player() {
		Menu();
		Run("click chapter1", "wait 2.2");
	}

	static void Run(params string[] lines) {
		foreach (string line in lines) App.Step(line);
	}

	static GameObject Find(string name) => Engine.objects.First(o => o.name == name);
	static T Get<T>(string name) => Find(name).GetComponent<T>();
	static bool Active(string name) => Find(name).activeInHierarchy;
	static MediaPlayerCtrl.MEDIAPLAYER_STATE State(string name) => Get<MediaPlayerCtrl>(name).GetCurrentState();
	/// <summary>
	/// A button's state is read from its sprite's name, on or off.
	/// </summary>
	static string Sprite(string name) => Get<Image>(name).sprite.name;
	static Vector3 Camera() => Get<UnityEngine.Camera>("camera").transform.rotation.eulerAngles;

	[Fact]
	public void IntroShowsTheMenuAndBackgroundAtItsEndOrWhenSkipped() {
		Scene1();
		// The intro lasts 2 s: it still plays at 1.5 s, and 1.1 s later it has ended and shown the
		// menu.
		Run("wait 1.5");
		Assert.Equal(PLAYING, State("introVideo"));
		Assert.False(Active("menu"));
		Run("wait 1", "wait 0.1");
		Assert.False(Active("intro"));
		Assert.True(Active("menu"));
		Assert.Equal(PLAYING, State("backgroundVideo"));
		Scene1();
		Run("wait 0.5", "click skip");
		Assert.False(Active("intro"));
		Assert.True(Active("menu") && Active("background"));
	}

	[Fact]
	public void AChapterButtonFadesOutIntoThePlayerAndEscapeQuitsTheMenu() {
		Menu();
		// The fade lasts 1 s, so 0.5 s after the click it is about half dark.
		Run("wait 0.2", "click chapter1", "wait 0.5");
		Assert.InRange(Get<Image>("fade").color.a, 0.4f, 0.6f);
		Assert.False(Active("background"));
		Assert.Equal(STOPPED, State("backgroundVideo"));
		Run("wait 0.6");
		Assert.True(Get<Image>("fade").color.a > 0.9f && Active("loader"));
		Assert.False(Active("menu"));
		Run("wait 1.1");
		Assert.Equal(0f, Get<Image>("fade").color.a);
		Assert.False(Active("loader"));
		Assert.True(Active("videoPanel"));
		Assert.Equal(PLAYING, State("sphere"));
		Menu();
		// On the menu Escape quits; in the player it returns to the menu, as the next test checks.
		Run("key Escape", "wait 0.1");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ThePlayerPausesMutesAndCloses() {
		Player();
		Run("click play", "wait 0.5");
		Assert.Equal(PAUSED, State("sphere"));
		Assert.Equal("off", Sprite("play"));
		Run("click play", "click mute");
		Assert.Equal(PLAYING, State("sphere"));
		Assert.Equal("on", Sprite("play"));
		// The player's ToString ends with its volume, so mute shows as volume 0.
		Assert.EndsWith("volume 0", Get<MediaPlayerCtrl>("sphere").ToString());
		Run("click mute", "click close", "wait 0.1");
		Assert.EndsWith("volume 1", Get<MediaPlayerCtrl>("sphere").ToString());
		Assert.False(Active("camera") || Active("videoPanel") || Active("sphere"));
		Assert.Equal(NOT_READY, State("sphere"));
		Assert.Equal(PLAYING, State("backgroundVideo"));
		Player();
		Run("key Escape", "wait 0.1");
		Assert.True(Active("menu"));
		Assert.False(Engine.quit || Active("camera"));
	}

	[Fact]
	public void TheChapterEndsInTheOutroThenTheMenu() {
		Player();
		// With the chapter about 1.1 s in, it has played about 13.1 s here and about 14.6 s at the
		// next check.
		Run("wait 12");
		Assert.False(Active("outro"));
		// The timeline follows the seek position in milliseconds.
		Assert.Equal(Get<MediaPlayerCtrl>("sphere").GetSeekPosition(), Get<Slider>("timeline").value);
		Run("wait 1.5");
		Assert.True(Active("outro"));
		Assert.False(Active("videoPanel"));
		Assert.InRange(Get<RawImage>("outroSplash1").color.a, 0.2f, 0.8f);
		Assert.Equal(0f, Get<RawImage>("outroSplash2").color.a);
		Run("wait 6");
		Assert.False(Active("outro") || Active("camera"));
		Assert.True(Active("menu"));
		Assert.Equal(NOT_READY, State("sphere"));
		// Chapter 2's outro starts 17 s before its end.
		Run("click chapter2", "wait 2.2", "wait 11");
		Assert.False(Active("outro"));
		Run("wait 1.5");
		Assert.True(Active("outro"));
	}

	[Fact]
	public void TheTimelineSeeksWhileHeldAndPlaysAgainIfItWasPlaying() {
		Player();
		MediaPlayerCtrl video = Get<MediaPlayerCtrl>("sphere");
		// Slider values are milliseconds, like the seek position.
		Run("slider down 5000");
		Assert.Equal(PAUSED, video.GetCurrentState());
		Run("slider drag 8000", "wait 0.5");
		Assert.Equal(8000, video.GetSeekPosition());
		Assert.Equal(8000, Get<Slider>("timeline").value);
		Run("slider up 8000", "wait 0.5");
		Assert.Equal(PLAYING, video.GetCurrentState());
		// 0.5 s of play from 8000 ms is 15 frames of about 33.3 ms, ending near 8500.
		Assert.InRange(video.GetSeekPosition(), 8400, 8600);
		// Paused first, so releasing the knob leaves it paused.
		Run("click play", "slider down 3000", "slider drag 3000", "slider up 3000", "wait 0.5");
		Assert.Equal(PAUSED, video.GetCurrentState());
		Assert.Equal(3000, video.GetSeekPosition());
	}

	[Fact]
	public void AShortTapTogglesTheControlsAndTheyHideThreeSecondsAfterShowing() {
		Player();
		RectTransform panel = (RectTransform) Find("controls").transform;
		const string tap = "touch down 0 100 100", wait = "wait 0.1", up = "touch up 0 100 100", slide = "wait 0.6";
		Run("wait 1");
		Assert.Equal(0f, panel.anchoredPosition.y);
		Assert.True(Active("settings") && Active("close"));
		Run(tap, wait, up, slide);
		Assert.Equal(-150f, panel.anchoredPosition.y);
		Assert.Equal(0f, Get<Image>("close").color.a);
		Assert.False(Active("settings") || Active("close"));
		Run(tap, wait, up, slide, "wait 1");
		Assert.Equal(0f, panel.anchoredPosition.y);
		Assert.Equal(1f, Get<Image>("close").color.a);
		// Held 0.5 s, too long for a tap, so the panel does not toggle.
		Run(tap, "wait 0.5", up, slide);
		Assert.Equal(0f, panel.anchoredPosition.y);
		// The panel showed after the second tap about 0.6 + 1 + 0.5 + 0.6 = 2.7 s ago, so 1.5 s
		// more passes 3 s.
		Run("wait 1.5");
		Assert.Equal(-150f, panel.anchoredPosition.y);
	}

	[Fact]
	public void OneFingerTurnsTheCameraWithThePitchHeldWithinEightyDegrees() {
		Input.gyro.attitude = new Quaternion(0.70710677f, 0, 0, 0.70710677f);
		Player();
		// The first drag moves nothing. The second moves (-90, 90) pixels and turns pitch and yaw
		// 5° each.
		Run("touch down 0 500 500", "touch drag 0 500 500", "touch drag 0 410 590");
		Assert.Equal(5f, Camera().x, 3);
		Assert.Equal(5f, Camera().y, 3);
		// Twenty 90-pixel steps would add 100° of pitch, but it stops at 80.
		for (int i = 0; i < 20; i++) Run($"touch drag 0 410 {680 + i * 90}");
		Assert.Equal(80f, Camera().x, 3);
		for (int i = 0; i < 40; i++) Run($"touch drag 0 410 {2300 - i * 90}");
		// Forty steps back would take the pitch to 80 - 200 = -120. It stops at -80, which
		// eulerAngles reads as 280.
		Assert.Equal(280f, Camera().x, 3);
	}

	[Fact]
	public void TwoFingersPinchTheFieldOfViewWithin30And65() {
		Player();
		UnityEngine.Camera camera = Get<UnityEngine.Camera>("camera");
		// Finger 1 goes from 100 to 200 pixels from finger 0, taking the field of view from 60 to
		// 50.
		Run("touch down 0 500 500", "touch down 1 600 500", "touch drag 1 700 500", "wait 0.1");
		Assert.Equal(50f, camera.fieldOfView, 3);
		// 1000 pixels apart would go below 30; later, 10 apart would go above 65. Both stop at the
		// bounds.
		Run("touch drag 1 1500 500", "wait 0.1");
		Assert.Equal(30f, camera.fieldOfView);
		Run("touch drag 1 510 500", "wait 0.1");
		Assert.Equal(65f, camera.fieldOfView);
	}

	[Fact]
	public void TheGyroTurnsTheCameraFromTheHeadingAtResetAndIsOffWhileAFingerIsDown() {
		void Heading(float degrees) {
			Quaternion q = Quaternion.Euler(-90, 0, 0) * Quaternion.Euler(0, degrees, 0);
			Input.gyro.attitude = new Quaternion(q.x, q.y, -q.z, -q.w);
		}
		Heading(50);
		Player();
		GyroController gyro = Get<GyroController>("camera");
		Assert.Equal(0f, Camera().y, 3);
		Heading(80);
		Run("wait 0.1");
		// The heading at the reset, 50°, is the zero, so 80° reads as 30° of yaw.
		Assert.Equal(30f, Camera().y, 3);
		Run("touch down 0 500 500");
		Assert.False(gyro.GyroActive);
		Run("touch up 0 500 500");
		// Lifting the finger turns the gyro back on, but not once the gyro button has turned it
		// off.
		Assert.True(gyro.GyroActive);
		Run("click gyro");
		Assert.False(gyro.GyroActive);
		Assert.Equal("off", Sprite("gyro"));
		Heading(120);
		Run("touch down 0 500 500", "touch up 0 500 500", "wait 0.1");
		Assert.False(gyro.GyroActive);
		Assert.Equal(30f, Camera().y, 3);
		Run("click gyro");
		Heading(150);
		Run("wait 0.1");
		// Switched back on at heading 120 with the yaw at 30, the turn to 150 adds 30 more.
		Assert.Equal(60f, Camera().y, 3);
	}

	[Fact]
	public void TheSphereIsTurnedInsideOutAtStart() {
		Player();
		// App gives vertex 0 as (1, 0, 0), vertex 3 as (-1, -1, -1) and uv 1 as (0.25, 1); all are
		// negated, and u is mirrored.
		Assert.Equal(new Vector3(-1, 0, 0), Get<MeshFilter>("sphere").mesh.vertices[0]);
		Assert.Equal(new Vector3(1, 1, 1), Get<MeshFilter>("sphere").mesh.vertices[3]);
		Assert.Equal(new Vector2(0.75f, 1), Get<MeshFilter>("sphere").mesh.uv[1]);
	}

	[Fact]
	public void PerspectivesSwitchAtTheSameMomentEndInTheOutroAndClose() {
		Menu();
		Run("click perspectives", "wait 3");
		MediaPlayerCtrl video = Get<MediaPlayerCtrl>("perspectivesSphere");
		Slider timeline = Get<Slider>("perspectivesTimeline");
		int playing = video.GetSeekPosition();
		Run("click camera3", "wait 0.1");
		// Camera 3 jumps 20 s further into the file at the same moment of the view. Up to 200 ms
		// more covers the 0.1 s wait.
		Assert.InRange(video.GetSeekPosition(), playing + 20000, playing + 20200);
		// The timeline shows the time within the view, not within the file.
		Assert.Equal(video.GetSeekPosition() - 20000, timeline.value);
		Assert.Equal(new[] { "off", "off", "on" }, new[] { Sprite("camera1"), Sprite("camera2"), Sprite("camera3") });
		Run("click perspectivesPlay");
		int paused = video.GetSeekPosition();
		Run("click camera2", "wait 0.5");
		Assert.Equal(PAUSED, video.GetCurrentState());
		// From camera 3 to camera 2 while paused: 10 s back, still paused.
		Assert.InRange(video.GetSeekPosition(), paused - 10000, paused - 9700);
		Run("click perspectivesPlay", "wait 8");
		Assert.True(Active("perspectivesOutro"));
		Assert.False(Active("canvas") || Get<VideoController>("perspectivesPlayer").enabled);
		Assert.Equal(NOT_READY, video.GetCurrentState());
		Run("wait 6.5");
		Assert.False(Active("perspectivesOutro"));
		Assert.True(Active("menu"));
		// The third perspective ends with the file.
		Run("click perspectives", "wait 2", "click camera3", "wait 8.5");
		Assert.True(Active("perspectivesOutro"));
		Run("wait 6.5", "click perspectives", "wait 2", "click perspectivesClose");
		Assert.True(Active("menu"));
		Assert.False(Active("perspectivesPanel") || Active("perspectivesSphere"));
	}

	[Fact]
	public void UnpackingJoinsTheChaptersOnTheSdCardElseTheExternalFolder() {
		string phone = Phone();
		Directory.CreateDirectory(Path.Combine(phone, "cache", "old"));
		File.WriteAllText(Path.Combine(phone, "cache", "old", "file"), "");
		// The app is closed while chapter 1 is half joined, then started again.
		Application.LoadLevel(0);
		Run("wait 0.3");
		Application.LoadLevel(0);
		Run("wait 1");
		// The restarted unpacking is about half done a second later.
		Assert.InRange(Get<Slider>("progress").value, 0.4f, 0.6f);
		Run("wait 1.5");
		string external = Path.Combine(phone, "external");
		for (int n = 1; n <= 3; n++) Assert.Equal(Chapter(n), File.ReadAllBytes(Path.Combine(external, $"chapter_{n}.mp4")));
		Assert.Equal(external, PlayerPrefs.GetString("dir"));
		// The cache is emptied, including the old file made above.
		Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(phone, "cache")));
		Assert.True(Active("intro"));
		phone = Phone();
		string card = Directory.CreateDirectory(Path.Combine(phone, "sdcard")).FullName;
		// An existing chapter on the card is kept, not joined again.
		File.WriteAllText(Path.Combine(card, "chapter_2.mp4"), "kept");
		Application.LoadLevel(0);
		Run("wait 2");
		Assert.Equal(Chapter(3), File.ReadAllBytes(Path.Combine(card, "chapter_3.mp4")));
		Assert.Equal("kept", File.ReadAllText(Path.Combine(card, "chapter_2.mp4")));
		Assert.Equal(card, PlayerPrefs.GetString("dir"));
	}

	[Fact]
	public void AMissingPartOrObbFileEndsInAToastAndQuitsAfterThreeSeconds() {
		TextWriter before = Console.Out;
		StringWriter output = new StringWriter();
		// Java's output, the toast among it, is printed through Console.Out, so it is captured
		// here and restored in finally for later tests.
		Console.SetOut(output);
		try {
			string external = Path.Combine(Phone("chapter_2.mp4_.7"), "external");
			Application.LoadLevel(0);
			Run("wait 4.5");
			Assert.Contains("Toast: Failed to extract video file", output.ToString());
			// Chapter 2 lacks part 7, so only chapters 1 and 3 are left.
			Assert.Equal(new[] { "chapter_1.mp4", "chapter_3.mp4" }, Directory.GetFiles(external).Select(Path.GetFileName).Order());
			// The quit comes about 3 s after the toast: not yet at 4.5 s, done by 4.7 s.
			Assert.False(Engine.quit);
			Run("wait 0.2");
			Assert.True(Engine.quit);
			Phone();
			Application.LoadLevel(0);
			// Set after loading and before the first frame, which is when Start runs.
			Get<PreLoader>("preLoader").splitObb = true;
			Run("wait 6");
			Assert.Contains("Toast: Cannot find obb file", output.ToString());
			Assert.True(Engine.quit);
		}
		finally {
			Console.SetOut(before);
		}
	}
}
