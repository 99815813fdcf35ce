/*
 * A button that shows a rewarded video and then doubles PlayerCommand.MoneyMultiplier for a timed
 * bonus. A coroutine polls AdController every two seconds and enables the button once a video is
 * loaded and no bonus is running. When the reward arrives, TimeCounter runs once a second to
 * update the timer text. It halves the multiplier again when time runs out, and OnDestroy does the
 * same if the bonus is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class WatchVideoButton : MonoBehaviour
{
    private Button m_btn;
    public ObscuredInt BonusDurationInSeconds = 300;

    private ObscuredInt m_bonusTimeElapsed = 0;
    private ObscuredBool m_started = false;
    [SerializeField] private Text m_timerText = null;

    private void Awake()
    {
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnClick);
        m_btn.interactable = false;
    }

    private void Start()
    {
        UpdateInteractibleColor();
    }

    private void OnEnable()
    {
        StartCoroutine(CheckIsRewardVideoLoaded());
        UpdateInteractibleColor();
    }

    /// <summary>
    /// The poll only enables the button; clicking and the reward are what disable it again.
    /// </summary>
    private IEnumerator CheckIsRewardVideoLoaded()
    {
        while (true)
        {
            if (!m_started)
            {
                // Once the button is interactable it is not checked again, even if the video is no
                // longer loaded.
                if (!m_btn.interactable)
                {
                    bool isLoaded = AdController.Instance.IsRewardedVideoLoaded;
                    if (m_btn.interactable != isLoaded)
                    {
                        m_btn.interactable = isLoaded;
                        UpdateInteractibleColor();
                    }
                }
            }

            yield return new WaitForSecondsRealtime(2f);
        }
    }

    void TimeCounter()
    {
        // With 300 seconds, the first tick shows 05:00 and the last shows 00:01, because elapsed
        // reaches 300 right after that display.
        TimeSpan timeSpan = TimeSpan.FromSeconds(BonusDurationInSeconds - m_bonusTimeElapsed);
        m_timerText.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        m_bonusTimeElapsed++;

        if (m_bonusTimeElapsed >= BonusDurationInSeconds)
        {
            CancelInvoke("TimeCounter");
            m_started = false;
            // The halving pairs with the doubling in the reward handler; m_started makes sure only
            // one of this and OnDestroy undoes it.
            PlayerCommand.MoneyMultiplier /= 2;
        }
    }

    private void OnDestroy()
    {
        // The doubling is undone when the button goes while a bonus runs, as the timer stops.
        if (m_started)
            PlayerCommand.MoneyMultiplier /= 2;
    }

    void OnClick()
    {
        AdController.Instance.ShowRewardBasedVideo(HandleRewardBasedVideoRewarded);
        // The button is disabled right away, whether or not the video actually shows.
        m_btn.interactable = false;
        UpdateInteractibleColor();
    }

    protected virtual void UpdateInteractibleColor()
    {
        if (m_timerText != null)
            m_timerText.gameObject.SetActive(!m_btn.interactable);
    }

    public void HandleRewardBasedVideoRewarded()
    {
        // Setting m_started stops the poll from enabling the button again while the bonus runs.
        m_started = true;
        m_bonusTimeElapsed = 0;
        PlayerCommand.MoneyMultiplier *= 2;
        // A zero delay makes the first tick run straight away, which also resets the timer text to
        // the full duration.
        InvokeRepeating("TimeCounter", 0, 1);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ad:videoRewarded",Player.Instance.Day);
    }
}
