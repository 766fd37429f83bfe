// Stand-in for the Asset Store's video player MediaPlayerCtrl: it reads the file, takes the
// duration from its MP4 mvhd box and moves the time on with the frames; no picture is drawn.
using System.Buffers.Binary;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour {
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public string m_strFileName;
	public bool m_bAutoPlay;
	public bool m_bLoop;
	MEDIAPLAYER_STATE state;
	bool loading;
	int duration = -1;
	float time;
	float volume = 1;

	void Start() {
		if (!string.IsNullOrEmpty(m_strFileName)) {
			Load(m_strFileName);
		}
	}

	void Update() {
		if (loading) {
			loading = false;
			state = duration < 0 ? MEDIAPLAYER_STATE.ERROR : MEDIAPLAYER_STATE.READY;
			if (m_bAutoPlay) {
				Play();
			}
		}
		else if (state == MEDIAPLAYER_STATE.PLAYING && (time += Time.deltaTime * 1000) >= duration) {
			if (m_bLoop) {
				time -= duration;
			}
			else {
				time = duration;
				state = MEDIAPLAYER_STATE.END;
			}
		}
	}

	// A URL as it is, else a name in the streaming assets; READY on the next frame.
	public void Load(string name) {
		WWW file = new WWW(name.Contains("://") ? name : Application.streamingAssetsPath + "/" + name);
		duration = -1;
		int box = file.error == null ? file.bytes.AsSpan().IndexOf("mvhd"u8) : -1;
		if (box >= 0) {
			ReadOnlySpan<byte> b = file.bytes.AsSpan(box + 4);
			duration = b[0] == 1
				? (int) (BinaryPrimitives.ReadInt64BigEndian(b.Slice(24)) * 1000 / BinaryPrimitives.ReadUInt32BigEndian(b.Slice(20)))
				: (int) (BinaryPrimitives.ReadUInt32BigEndian(b.Slice(16)) * 1000L / BinaryPrimitives.ReadUInt32BigEndian(b.Slice(12)));
		}
		state = MEDIAPLAYER_STATE.NOT_READY;
		time = 0;
		loading = true;
	}

	public void Play() {
		if (state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR) {
			state = MEDIAPLAYER_STATE.PLAYING;
		}
	}

	public void Pause() {
		if (state == MEDIAPLAYER_STATE.PLAYING) {
			state = MEDIAPLAYER_STATE.PAUSED;
		}
	}

	public void Stop() {
		state = MEDIAPLAYER_STATE.STOPPED;
		time = 0;
	}

	public void UnLoad() {
		state = MEDIAPLAYER_STATE.NOT_READY;
		loading = false;
		time = 0;
	}

	public void SeekTo(int position) => time = Math.Clamp(position, 0, duration);
	public int GetSeekPosition() => (int) time;
	public int GetDuration() => duration;
	public MEDIAPLAYER_STATE GetCurrentState() => state;
	public void SetVolume(float value) => volume = value;
	public override string ToString() => $"{state} {time / 1000:F1} s of {duration / 1000f:F1} s volume {volume}";
}
