/*
 * Grants money for time spent away from the game. On each server time message it compares the
 * server time with the time stored from the previous message, pays out at most once while the
 * component exists, and then stores the new time. The payout waits until the game is neither
 * paused nor loading and takes its per-minute rate from the first money PlayerCommand in the
 * current job's daily commands. It scales elapsed minutes by tiered multipliers, and grants, saves
 * and shows money only if the result is positive and the player owns a time machine.
 */
using LS2Client;
using LS2ServerLib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class OfflineIncome : MonoBehaviour
{
	[SerializeField] private GameObject m_content;
	[SerializeField] private Text m_text;

	/// <summary>
	/// Marks that a saved time exists. OnGetTime clears it after every reading, and SaveCurrentTime
	/// sets it again.
	/// </summary>
	private string m_hasSavedTimePrefName = "offlineIncome_hasSevedTime";
	private string m_savedTimePrefName = "offlineIncome_savedTime";

	private bool m_bonusRevieved = false;

	void OnEnable()
	{
		Client.OnServerMessage += OnMessage;
	}

	void OnDisable()
	{
		Client.OnServerMessage -= OnMessage;
	}

	private void OnGetTime(DateTime? t)
	{
		if (t != null && !m_bonusRevieved)
		{
			// The saved time is read only when the flag is set and the stored string is not empty.
			if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(m_hasSavedTimePrefName, false))
			{
				string savedTime = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(m_savedTimePrefName, "");
				if (savedTime != "")
				{
					m_bonusRevieved = true;
					// Stored as ToBinary text, so FromBinary restores the value together with its
					// Kind.
					DateTime nt = DateTime.FromBinary(Convert.ToInt64(savedTime));
					TimeSpan timeDiff = t.Value.Subtract(nt);

					float minutesDiff = (float)timeDiff.TotalMinutes;
					StartCoroutine(GiveMoney(minutesDiff));
				}
			}
		}
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(m_hasSavedTimePrefName, false);
	}

	private IEnumerator GiveMoney(float minutes)
	{
		// Polls once per real-time second, so the wait does not depend on the game's time scale.
		while (GameController.Instance.IsPaused() || SaveGameSystem.Instance.IsLoading)
			yield return new WaitForSecondsRealtime(1);

		float minuteIncome = 0;

		Job currentJob = Player.Instance.CurrentJob;
		if(currentJob != null)
		{
			foreach (Command c in currentJob.DailyCommands)
			{
				PlayerCommand pc = c as PlayerCommand;
				if (pc != null && pc.State == "money")
				{
					minuteIncome = pc.Value;
					break;
				}
			}
		}

		// Less than 2 minutes away earns nothing. Each tier takes up to its span from the minutes
		// left: the first 10 pay 20 times the rate, the next 60 pay 10 times, the next 1440 pay 2
		// times, the next 4320 pay once and the next 10080 pay a third, and anything beyond earns
		// nothing. For example, 100 minutes at rate 1 gives 10*20 + 60*10 + 30*2 = 860.
		if (minutes >= 2)
		{
			float income = 0f;
			float timeSpan = 0f;

			timeSpan = Mathf.Clamp(10f, 0, minutes);
			minutes -= timeSpan;
			income += minuteIncome * timeSpan * 20;

			timeSpan = Mathf.Clamp(60f, 0, minutes);
			minutes -= timeSpan;
			income += minuteIncome * timeSpan * 10;

			timeSpan = Mathf.Clamp(1440f, 0, minutes);
			minutes -= timeSpan;
			income += minuteIncome * timeSpan * 2;

			timeSpan = Mathf.Clamp(4320f, 0, minutes);
			minutes -= timeSpan;
			income += minuteIncome * timeSpan;

			timeSpan = Mathf.Clamp(24f*60f*7f, 0, minutes);
			minutes -= timeSpan;
			income += minuteIncome * timeSpan / 3f;

			if (income > 0 && System.Convert.ToInt32(GameExpression.CreateExpression("item.time_machine.count").Value) > 0)
			{
				GameAnalytics.NewDesignEvent("OfflineIncome:money", income);
				new PlayerCommand(PlayerCommandType.Change, "money", income, true).Execute();
				GameController.Instance.Save();
				ScreenFader.Instance.FadeIn();
				// Income is shown with a plus sign, a dollar sign and thousands separators, so
				// 12345 becomes +$12,345.
				m_text.text = string.Format("{0}\n{1:+$#,0}", LanguageController.GetStringByID("time_machine_reward").ToUpper(), income);
				m_content.gameObject.SetActive(true);
			}
		}
	}

	public void OnApplicationPause(bool p)
	{
	}

	public void OnApplicationQuit()
	{
	}

	private void SaveCurrentTime(DateTime t)
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(m_hasSavedTimePrefName, true);
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(m_savedTimePrefName, t.ToBinary().ToString());
	}

	public void Close()
	{		
		ScreenFader.Instance.FadeOut();		
		m_content.gameObject.SetActive(false);
	}

	public void OnMessage(Message msg)
	{
		// Обработка получения сообщения о времени
		if (msg.Type == MessageType.RequestServerTime)
		{
			try
			{
				string serverTime = (string)JObject.Parse(msg.DataAsString)["server_time"];
				Debug.Log(serverTime);
				// The server time is parsed with the invariant culture and converted to the
				// device's local zone. A JSON or parse error is logged, and then neither the check
				// nor the save happens.
				DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(DateTime.Parse(serverTime, CultureInfo.InvariantCulture));

				OnGetTime(time);
				// Must come after OnGetTime, because the stored previous time is overwritten here.
				SaveCurrentTime(time);
			}
			catch (Exception e)
			{
				Debug.Log(e.ToString());
			}
		}
	}
}
