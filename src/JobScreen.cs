/*
 * Creates one hidden element per job in GameData.Jobs, shows those whose "count" state is above
 * zero, and keeps this in step through each element's OnElementStateChanged event. The "no items"
 * text hides when any element shows and comes back when none is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class JobScreen : MonoBehaviour
{
    [SerializeField]
    private Color m_color;
    [SerializeField]
    private GameObject m_noItemsText;
    [SerializeField]
    private RectTransform m_parent;
    [SerializeField]
    private EntityElement m_elementPrefab;

    private readonly List<EntityElement> m_allElements = new List<EntityElement>();

    private void Awake()
    {
        InitAll();
    }

    private void InitAll()
    {
        foreach(var kv in GameData.Jobs)
        {
            var entity = kv.Value;

            var element = Instantiate(m_elementPrefab);
            element.transform.SetParent(m_parent);
            // Scale and position are reset after reparenting so each element starts at unit scale
            // at the parent's origin.
            element.transform.localScale = Vector3.one;
            element.transform.localPosition = Vector3.zero;
            element.name = entity.ID;
            element.gameObject.SetActive(false);
            element.CurrentEntity = entity;
            element.SetBorderColor(m_color);
            element.OnElementStateChanged += OnElementStateUpdate;

            // if job active
            if(kv.Value.States["count"].Value > 0)
            {
                element.gameObject.SetActive(true);
                m_noItemsText.SetActive(false);
            }

            m_allElements.Add(element);
        }
    }

    private void OnElementStateUpdate(State s, EntityElement e)
    {
        if(s.Name == "count")
        {
            // Only a crossing between zero and above zero acts here; other count changes leave
            // both the element and the "no items" text as they are.
            if(e.gameObject.activeSelf && (float)s.Value == 0)
            {
                e.gameObject.SetActive(false);
                m_noItemsText.SetActive(!m_allElements.Exists(x => x.gameObject.activeSelf));
            }
            else if (!e.gameObject.activeSelf && (float)s.Value > 0)
            {
                e.gameObject.SetActive(true);
                m_noItemsText.SetActive(false);
            }
        }
    }
}
