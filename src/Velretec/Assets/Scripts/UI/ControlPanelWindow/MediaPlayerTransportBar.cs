/*
 * Binds a control-panel transport bar to one media player by id: Initialize wires the five toggles
 * and the time slider to ManagerCommands once, and Update copies the player's play state, clip
 * length and time back onto the controls each frame without triggering those listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public class MediaPlayerTransportBar : Manager
{
    [SerializeField] private Toggle togglePlay;
    [SerializeField] private Toggle togglePause;
    [SerializeField] private Toggle toggleNext;
    [SerializeField] private Toggle togglePrevious;
    [SerializeField] private Toggle toggleStop;
    [SerializeField] private Slider sliderTime;
    private Guid dataMediaPlayerId;

    public void Initialize(Guid dataMediaPlayerId)
    {
        // Stored before the guard, so calling Initialize again moves the bar to another player;
        // the listeners read this field when they fire, so they follow the new id without being
        // added twice.
        this.dataMediaPlayerId = dataMediaPlayerId;

        if (!Initialized)
        {
            FindManagers();

            togglePlay.onValueChanged.AddListener((value) =>
            {
                // Only a toggle turning on sends a command; turning one off sends nothing.
                if (value)
                {
                    ManagerCommands.MediaPlayerPlay(this.dataMediaPlayerId);
                }
            });
            togglePause.onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    ManagerCommands.MediaPlayerPause(this.dataMediaPlayerId);
                }
            });
            toggleNext.onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    ManagerCommands.MediaPlayerNext(this.dataMediaPlayerId);
                }
            });
            togglePrevious.onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    ManagerCommands.MediaPlayerPrevious(this.dataMediaPlayerId);
                }
            });
            toggleStop.onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    ManagerCommands.MediaPlayerStop(this.dataMediaPlayerId);
                }
            });
            sliderTime.onValueChanged.AddListener((value) =>
            {
                // The value is in the unit of CurrentClipDuration and CurrentTime, because Update
                // sets the slider's range and value from them.
                ManagerCommands.MediaPlayerSeek(this.dataMediaPlayerId, value);
            });

            Initialized = true;
        }
    }

    private void Update()
    {
        if (Initialized)
        {
            ManagerMediaPlayers.MediaPlayer mediaPlayer = ManagerMediaPlayers.GetMediaPlayer(dataMediaPlayerId);

            // With no player for this id the controls keep their last values.
            if (mediaPlayer != null)
            {
                // The WithoutNotify setters keep this per-frame sync from calling the listeners
                // above, which would otherwise issue a seek every frame.
                togglePlay.SetIsOnWithoutNotify(mediaPlayer.IsPlaying);
                toggleStop.SetIsOnWithoutNotify(!mediaPlayer.IsPlaying);
                sliderTime.maxValue = mediaPlayer.CurrentClipDuration;
                sliderTime.SetValueWithoutNotify(mediaPlayer.CurrentTime);
            }
        }
    }
}
