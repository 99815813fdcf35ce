/*
 * Singleton that shows notifications and keeps a log of event notifications with the day each was
 * shown. Common and event notifications come from pools that reuse an inactive instance or grow by
 * one. When "great" is requested, the single great notification object is shown instead. Each
 * event notification is logged and then followed by a GameController save call. OnSave and OnLoad
 * pass EventLogs to and from SaveGameSystem, and a game restart clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : MonoBehaviourSingleton<NotificationCenter>
{
    [SerializeField]
    private CommonNotification m_commonNotificationPrefab;
    [SerializeField]
    private EventNotification m_notificationPrefab;
    [SerializeField]
    private GreatNotification m_greatNotification;
    
    /// <summary>
    /// One logged event notification: its text IDs and the player's day when it was shown. TextID2
    /// is empty for one-ID notifications.
    /// </summary>
    [Serializable]
    public class EventNotificationLog
    {
        public string TextID1;
        public string TextID2;
        public int Day;
    }
        
    public List<EventNotificationLog> EventLogs;
    private List<EventNotification> m_eventNotificationsPool = new List<EventNotification>();
    private List<CommonNotification> m_commonNotificationsPool = new List<CommonNotification>();

    public void Awake()
    {
        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;
        GameController.OnGameRestart += OnRestart;
    }

    private void OnRestart()
    {
        if (EventLogs != null)
            EventLogs.Clear();
    }

    private CommonNotification CreateCommonNotification()
    {
        // An instance counts as free only while inactive. The pool never shrinks, so it grows to
        // the largest number of notifications active at once.
        var notificationToCreate = m_commonNotificationsPool.Find(a => !a.gameObject.activeSelf);
        if(notificationToCreate == null)
        {
            notificationToCreate = Instantiate(m_commonNotificationPrefab);
            notificationToCreate.transform.SetParent(transform, false);
            notificationToCreate.transform.localScale = Vector3.one;
            m_commonNotificationsPool.Add(notificationToCreate);
        }

        // Moving it to first sibling places the newest notification first among this object's
        // children.
        notificationToCreate.transform.SetAsFirstSibling();
        notificationToCreate.gameObject.SetActive(true);

        return notificationToCreate;
    }

    public void MakeCommonNotification(string text)
    {
        var notification = CreateCommonNotification();
        notification.SetText(text);
    }

    private EventNotification CreateEventNotification()
    {
        var notificationToCreate = m_eventNotificationsPool.Find(a => !a.gameObject.activeSelf);
        if (notificationToCreate == null)
        {
            notificationToCreate = Instantiate(m_notificationPrefab);
            notificationToCreate.transform.SetParent(transform, false);
            notificationToCreate.transform.localScale = Vector3.one;
            m_eventNotificationsPool.Add(notificationToCreate);
        }

        notificationToCreate.transform.SetAsFirstSibling();
        notificationToCreate.gameObject.SetActive(true);

        return notificationToCreate;
    }

    public void MakeEventNotification(string ID, bool great = false)
    {
        // The empty string marks "no second ID" for the overload below.
        MakeEventNotification(ID, "", great);
    }

    public void MakeEventNotification(string ID1, string ID2, bool great = false)
    {
        if (great)
        {
            m_greatNotification.gameObject.SetActive(true);
            // Only the empty string selects the one-ID form; a null ID2 takes the two-ID path.
            if (ID2 != "")
                m_greatNotification.SetText(ID1, ID2);
            else
                m_greatNotification.SetText(ID1);
        }
        else
        {
            var notification = CreateEventNotification();

            if (ID2 != "")
                notification.SetText(ID1, ID2);
            else
                notification.SetText(ID1);
        }

        if (ID2 != "")
        {
            LogEventNotification(ID1, ID2);
        }
        else
        {
            LogEventNotification(ID1);
        }

        // Every event notification, great or not, ends in this save call.
        GameController.Instance.Save();
    }

    private void LogEventNotification(string ID1, string ID2 = "")
    {
        // The list is created here on first use if it is still null.
        if (EventLogs == null)
            EventLogs = new List<EventNotificationLog>();

        var evnt = new EventNotificationLog();
        evnt.Day = Player.Instance.Day;
        evnt.TextID1 = ID1;
        evnt.TextID2 = ID2;
        EventLogs.Add(evnt);
    }
    
    private void OnSave()
    {
        // With no log yet, nothing is passed to SaveGameSystem.
        if (EventLogs == null)
            return;

        SaveGameSystem.Instance.SetEventLogs(EventLogs);
    }

    private void OnLoad()
    {
        EventLogs = SaveGameSystem.Instance.GetEventLogs();
    }
}
