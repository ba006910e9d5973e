/*
 * A plain countdown, not a component, so its owner has to call Update every frame. StartCountdown
 * plays the timer intro once and starts counting. Update subtracts the frame time, refreshes the
 * UI text, and at zero raises the elapsed event, whose handlers hide the text and show the danger
 * message. StopTimer raises the stopped event, which hides the text and may hide the danger
 * message.
 */
using TMPro;
using UnityEngine;
using CalveDex.Managers;

public class CountdownTimer
{
    public delegate void TimerElapsed();
    public delegate void TimerStopped();

    private float _countdown;
    private bool _isRunning;
    private bool _timerVisible;

    public event TimerElapsed OnTimerElapsedEvent;

    public event TimerStopped OnTimerStoppedEvent;

    /// <summary>
    /// A new timer, with countdown 0, counts as both elapsed and ended.
    /// </summary>
    public bool HasElapsed => _countdown <= 0;
    public bool HasEnded => !_isRunning;

    public CountdownTimer()
    {
        OnTimerElapsedEvent += HideTimerText;
        OnTimerElapsedEvent += ShowDangerMessage;
        OnTimerStoppedEvent += HideTimerText;
        OnTimerStoppedEvent += TryHideDangerMessage;
    }

    public void SetTimerValue(float value, bool showTimer = true)
    {
        _countdown = value;

        if (showTimer)
        {
            UpdateTimerText();
        }
    }

    public void StartCountdown(float value)
    {
        // Calls made while the timer runs are ignored, so the value cannot be reset this way
        // mid-count; SetTimerValue can reset it.
        if (_isRunning)
            return;

        if (!_timerVisible)
        {
            GameplayUIManager.Services.PlayExtractionTimerIntro();
            _timerVisible = true;
        }

        _countdown = value;
        _isRunning = true;

        UpdateTimerText();
    }

    public void StopTimer()
    {
        _isRunning = false;
        OnTimerStoppedEvent?.Invoke();
    }

    public void Update()
    {
        if (HasEnded)
            return;

        _countdown -= Time.deltaTime;
        UpdateTimerText();

        // The elapsed handlers run before _isRunning clears, so they still see the timer as
        // running.
        if (!HasElapsed)
            return;
        
        OnTimerElapsedEvent?.Invoke();
        _isRunning = false;
    }

    public void UpdateTimerText()
    {
        // Rounds up to whole seconds first; e.g. 61.2 becomes 62 and shows as 1:02, any positive
        // fraction under 1 shows as 0:01, and negatives down to -0.99 show as 0:00.
        float minutes = Mathf.CeilToInt(_countdown) / 60;
        float seconds = Mathf.CeilToInt(_countdown) % 60;

        GameplayUIManager.Services.SetExtractionTimer($"{minutes:0}:{seconds:00}");
    }

    public void HideTimerText()
    {
        if (!_timerVisible) return;
        GameplayUIManager.Services.HideTimerText();
        _timerVisible = false;
    }

    private void ShowDangerMessage()
    {
        GameplayUIManager.Services.ShowDangerMessageAuto();
    }

    public void TryHideDangerMessage()
    {
        // Hides only after the countdown has run out, and keeps the message in a
        // familiar-summoning room during phase one or in a hall of survival.
        if (!HasElapsed)
            return;

        if (HasElapsed && LevelManager.Services.CurrentRoom.Type == RoomSegments.RoomType.FamiliarSummoning &&
            LevelManager.Services.ExtractionPhaseSelection == LevelManager.ExtractionPhase.PhaseOne) return;

        if (HasElapsed && LevelManager.Services.CurrentRoom.Type == RoomSegments.RoomType.HallOfSurvival) return;
        
        GameplayUIManager.Services.HideDangerMessage();
    }
}
