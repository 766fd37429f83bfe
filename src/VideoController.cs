using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller class for the 360 videos.
/// Uses MediaPlayerCtrl from the Asset Store.
/// </summary>
public class VideoController : MonoBehaviour
{
    public MediaPlayerCtrl video1;
    public Slider slider;
    public MenuController menu;
    public GameObject videoPanel;
    public SpriteSwapper playButton;
    public ButtonPool cameraButton;
    public FadeScreen fade;

    public GameObject outro;

    public enum Video { FIRST = 1, SECOND, THIRD }
    private Video perspective;

    private int duration;
    private int position;
    private bool isSeeking;
    private bool mute;

    private string fileName = "glued_converted.mp4";
    public string FileName
    {
        set { fileName = value; }
    }

    public bool IsSeeking
    {
        get { return isSeeking; }
        set { isSeeking = value; }
    }

    public bool IsPlaying
    {
        get
        {
            return (video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING);
        }
    }

    void OnEnable()
    {
        video1.gameObject.SetActive(true);
        // Only loads when not already READY, so re-enabling after a paused-ready state skips
        // reloading.
        if (video1.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
        {
            PrepareVideo();
        }
    }

    void OnDisable()
    {
        video1.gameObject.SetActive(false);
        // Resets the UI to the first perspective and play state for the next opening.
        playButton.ActiveSprite.sprite = playButton.switchOn;
        cameraButton.ActivateButton(0);
        videoPanel.SetActive(false);
    }

    /// <summary>
    /// Load the video and get duration
    /// </summary>
    void PrepareVideo()
    {
        isSeeking = false;
        perspective = Video.FIRST;
        Debug.Log("loading video: " + fileName);
        video1.Load("file://" + Application.persistentDataPath + "/" + fileName);

        StartCoroutine("WaitForLoading");
    }


    void LateUpdate()
    {
        if (video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING ||
            video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
        {
            if (!isSeeking)
            {
                position = video1.GetSeekPosition();
                // The file holds three perspectives back to back, each duration long; subtracting
                // the offset of the current one maps the slider to 0..duration. With duration 1000
                // and perspective THIRD, position 2500 shows as 500.
                slider.value = (position - ((int)perspective - 1) * duration);

                // Position divided by the part number reaches duration at the end of the current
                // part; with duration 1000 and perspective SECOND this fires at 2000. The third
                // part ends with the file, where the player is at END.
                if ((position / (int)perspective) >= duration ||
                    video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
                {
                    Debug.Log("stop video");
                    video1.Stop();
                    video1.UnLoad();
                    outro.gameObject.SetActive(true);
                    // Hides the player's parent UI before showing the menu and outro.
                    menu.transform.parent.gameObject.SetActive(false);
                    menu.gameObject.SetActive(true);
                    this.enabled = false;
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();
    }


    /// <summary>
    /// Functions exposed to Unity events
    /// </summary>
    public void PlayPauseVideo()
    {
        if (video1 != null)
        {
            if (video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
            {
                video1.Pause();
                playButton.ActiveSprite.sprite = playButton.switchOff;
            }
            else if (video1.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY)
            {
                video1.Play();
                playButton.ActiveSprite.sprite = playButton.switchOn;
            }
        }
    }

    public void PlayVideo()
    {
        if (video1 != null)
        {
            if (video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY ||
                video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
            {
                video1.Play();
            }
        }
    }

    public void PauseVideo()
    {
        if (video1 != null && video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
        {
            video1.Pause();
        }
    }

    public void ChangeCamera(int cam)
    {
        if (video1 != null)
        {
            // Cancels a pending switch so two seeks never race; a cancelled paused switch can
            // leave isSeeking true and the player playing.
            StopCoroutine("Change");
            StartCoroutine("Change", cam);
        }
    }

    public void SeekPosition(int pos)
    {
        if (video1 != null)
        {
            // Slider values are relative to the current segment, so the segment offset is added
            // back.
            video1.SeekTo(pos + ((int)perspective - 1) * duration);
        }
    }

    public void Mute()
    {
        if (video1 != null)
        {
            if (mute)
            {
                video1.SetVolume(1f);
            }
            else
            {
                video1.SetVolume(0f);
            }
        }
        // Toggles even when video1 is null, so the flag can drift from the actual volume.
        mute = !mute;
    }

    public void Close()
    {
        // the user wants to close the player
        video1.Stop();
        video1.UnLoad();

        menu.gameObject.SetActive(true);
        this.enabled = false;
    }


    /// <summary>
    /// Utility functions
    /// </summary>
    IEnumerator WaitForChange(int part)
    {
        // Keeps the place in time by shifting the position by whole segments; going from part 1 to
        // 3 at 400 with duration 1000 gives 2400.
        int seekPosition = video1.GetSeekPosition() + (part - (int)perspective) * duration;

        while (video1.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
            yield return new WaitForEndOfFrame();

        video1.SeekTo(seekPosition);
        // Seeking is asynchronous, so wait until the reported position falls inside the target
        // segment.
        while (video1.GetSeekPosition() < (part - 1) * duration ||
               video1.GetSeekPosition() > part * duration)
            yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(0.1f);
    }


    // Seek in a 3-part video to see different perspectives
    IEnumerator Change(int part)
    {
        // Stops LateUpdate from overwriting the slider or triggering the end check while the seek
        // is in flight.
        isSeeking = true;
        int seekPosition = video1.GetSeekPosition() + (part - (int)perspective) * duration;

        // if paused wait for resume
        if (video1.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
        {
            // A paused player does not apply the seek, so it plays briefly, waits for the new
            // segment and pauses again.
            video1.Play();
            yield return StartCoroutine("WaitForChange", part);
            yield return new WaitForEndOfFrame();
            video1.Pause();

        }
        else
        {
            video1.SeekTo(seekPosition);
        }
        yield return null;
        // The perspective is updated only after the seek, because WaitForChange computes offsets
        // from the old one.
        perspective = (Video)part;
        isSeeking = false;
    }


    // wait for the video to reach the READY state
    IEnumerator WaitForLoading()
    {
        while (video1.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
        {
            yield return null;
        }

        video1.Play();
        video1.SetVolume(1f);

        // round to multiple of 3 because of 3 perspectives
        duration = RoundTo3Div(video1.GetDuration()) / 3;
        slider.maxValue = duration;

        yield return StartCoroutine(fade.FadeIn());
    }


    private int RoundTo3Div(int number)
    {
        while (number % 3 != 0)
            number++;
        return number;
    }
}
