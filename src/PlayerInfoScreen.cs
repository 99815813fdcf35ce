/*
 * Singleton popup that shows another player's profile fetched from the game server. Show
 * subscribes to server messages, opens the container with dash placeholders, and sends a
 * PLAYER_INFO request. A PLAYER_INFO_SCORE reply is deserialised into PlayerInfo and displayed.
 * Close unsubscribes, drops the info and hides the container; holding the left mouse button
 * outside the container also calls it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoScreen : MonoBehaviourSingleton<PlayerInfoScreen>
{

    [SerializeField]
    private GameObject m_container;
    [SerializeField]
    private Text m_playerName;
	[SerializeField]
    private Text m_country;
    [SerializeField]
    private GameObject m_online;
    [SerializeField]
    private Text m_gold;
    [SerializeField]
    private Text m_money;
    [SerializeField]
    private Text m_day;
	[SerializeField]
    private Text m_totalScore;
    [SerializeField]
    private Text m_jobName;
    [SerializeField]
    private Text m_lastLogin;
    [SerializeField]
    private Text m_playedTime;

    private LS2Server.PlayerInfo m_playerInfo = null;
    
    public void Show(int ID) {
        LS2Client.Client.OnServerMessage += OnMessage;

        m_container.SetActive(true);

        // Clearing first shows dashes while the reply is pending, so the previous player's data is
        // not shown in the meantime.
        SetPlayerInfo(null);

        var msginfoObj = new Newtonsoft.Json.Linq.JObject();
        // The request body is compact JSON such as {"Player_id":42}.
        msginfoObj.Add("Player_id", ID);
        var msgInfo = new LS2ServerLib.Message(LS2ServerLib.MessageType.PLAYER_INFO, msginfoObj.ToString(Newtonsoft.Json.Formatting.None));
        MonoBehaviourSingleton<LS2Client.Client>.Instance.SendServerMessage(msgInfo); 
    }

    public void Close()
    {
        LS2Client.Client.OnServerMessage -= OnMessage;
        m_playerInfo = null;
        m_container.SetActive(false);
    }

    public void OnMessage(LS2ServerLib.Message msg) {
        if (msg.Type == LS2ServerLib.MessageType.PLAYER_INFO_SCORE)
        {
            // An empty payload is ignored, leaving the placeholders shown.
            if (string.IsNullOrEmpty(msg.DataAsString))
                return;

            var playerInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<LS2Server.PlayerInfo>(msg.DataAsString);
            SetPlayerInfo(playerInfo);
        }
    }

    private void SetPlayerInfo(LS2Server.PlayerInfo pInfo)
    {
        m_playerInfo = pInfo;
         
        if(m_playerInfo != null)
        {
            m_playerName.text = pInfo.Name;
            m_online.SetActive(pInfo.Online);
            m_money.text = string.Format("{0:$#,0;-$#,0}", pInfo.Money);
            m_day.text = string.Format("{0} {1:#,0}", LanguageController.GetStringByID("day").ToUpper(), pInfo.Day);
            string jobName = "-";
            // Without a job the name stays "-". Level 0 uses the string for the job ID itself, and
            // any other level uses the name of that entry in the job's Levels.
            if (!string.IsNullOrEmpty(pInfo.JobID))
            {
                var entityJob = GameData.GetJob(pInfo.JobID);
                if (pInfo.JobLevel == 0)
                    jobName = LanguageController.GetStringByID(pInfo.JobID);
                else
                    jobName = LanguageController.GetStringByID(entityJob.Levels[pInfo.JobLevel].name);
            }
                
            m_totalScore.text = string.Format("{0} {1:#,0;-#,0}", LanguageController.GetStringByID("total_score").ToUpper(), pInfo.TotalScore);
            m_jobName.text = jobName.ToUpper();
            m_country.text = pInfo.Country.ToUpper();
            // Online players get an empty last-login line. Offline ones get LastLoginTime
            // converted to local time, shown as month.day.year with a 24-hour clock.
            if(pInfo.Online)
            {
                m_lastLogin.text = "";
            } else
            {
                DateTime date = TimeZone.CurrentTimeZone.ToLocalTime(pInfo.LastLoginTime);
                m_lastLogin.text = string.Format("{0} {1:MM.dd.yyyy H:mm:ss}", LanguageController.GetStringByID("profile_last_login_date").ToUpper(), date);
            }

            // Gold and played time are shown only when LoginController.GetPrivilegies returns a
            // value above zero.
            if(LS2Client.LoginController.GetPrivilegies() > 0)
            {
                m_gold.gameObject.SetActive(true);
                m_gold.text = string.Format("Gold {0:#,0}", pInfo.Gold);

                m_playedTime.gameObject.SetActive(true);
                // Played time is given in seconds, so 93784 becomes "1d:02h:03m:04s"; hours,
                // minutes and seconds are padded to two digits.
                var ts = TimeSpan.FromSeconds(pInfo.PlayedTime);
                m_playedTime.text = string.Format("Played Time: {0:D}d:{1:D2}h:{2:D2}m:{3:D2}s", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
            }
            else
            {
                m_gold.gameObject.SetActive(false);
                m_playedTime.gameObject.SetActive(false);
            }
            
            
        } else
        {
            // With no info, every text field is reset to "-", and the online marker, gold and
            // played time are hidden.
            m_playerName.text = "-";
            m_online.gameObject.SetActive(false);
            m_money.text = "-";
            m_day.text = "-";
            m_totalScore.text = "-";
            m_jobName.text = "-";
            m_country.text = "-";
            m_lastLogin.text = "-";
            m_gold.gameObject.SetActive(false);
            m_playedTime.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        HideIfClickedOutside();
    }

    private void HideIfClickedOutside()
    {
        // if mouse down
        // if block open 
        // if click in not in block

        if (Input.GetMouseButton(0) && m_container.activeSelf &&
            !RectTransformUtility.RectangleContainsScreenPoint(
                m_container.GetComponent<RectTransform>(), 
                Input.mousePosition, 
                Camera.main))
        {
            Close();
        }        
    }
}
