/*
 * Builds one row per visible objective in GameData.Objectives, alternating between two border
 * colours. Only open or achieved rows are shown, and open unachieved ones move to the top. Update
 * checks every frame whether any row is shown and toggles the "no items" text to match.
 * UpdateColorsAndNotItemsText does the same check and also restripes the shown rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectivesList : MonoBehaviour
{
    [SerializeField]
    private Color m_color1;
    [SerializeField]
    private Color m_color2;
    [SerializeField]
    private ObjectiveElement m_elementPrefab;
    [SerializeField]
    private GameObject m_noItemsText;
    [SerializeField]
    private RectTransform m_parent;

    private readonly List<ObjectiveElement> m_allElements = new List<ObjectiveElement>();

    private void Awake()
    {
        InitAll();
    }

    private void Update()
    {
        bool hasInProgressObjectives = false;

        foreach (var ite in m_allElements)
        {
            if (ite.gameObject.activeSelf) {
                hasInProgressObjectives = true;
                break;
            }
        }

        if(hasInProgressObjectives && m_noItemsText.gameObject.activeSelf)
        {
            m_noItemsText.gameObject.SetActive(false);
        }
        else if(!hasInProgressObjectives && !m_noItemsText.gameObject.activeSelf)
        {
            m_noItemsText.gameObject.SetActive(true);
        }
    }

    private void InitAll()
    {
        // Stripes alternate over all visible objectives, including rows created hidden, so
        // neighbouring shown rows can share a colour until they are restriped.
        bool color1Active = true;

        foreach(var kv in GameData.Objectives)
        {
            var entity = kv.Value;

            // skip hiden
            if (!entity.IsVisible)
            {
                continue;
            }

            var element = Instantiate(m_elementPrefab);
            // The objective is assigned before reparenting and activation, so its events are
            // subscribed even for rows created hidden.
            element.CurrentObjective = entity;
            element.transform.SetParent(m_parent);
            element.transform.localScale = Vector3.one;
            element.transform.localPosition = Vector3.zero;
            element.name = entity.ID;
            element.gameObject.SetActive(element.CurrentObjective.Achieved || element.CurrentObjective.Open);
            if (!element.CurrentObjective.Achieved && element.CurrentObjective.Open)
            {
                // Each open unachieved row is placed first as it is created, so the last such
                // objective iterated ends up on top.
                element.transform.SetAsFirstSibling();
            }

            element.SetBorderColor(color1Active ? m_color1 : m_color2);

            m_allElements.Add(element);

            color1Active = !color1Active;
        }
    }

    private void UpdateColorsAndNotItemsText()
    {
        bool color1Active = true;
        bool haveItems = false;
        foreach (var ite in m_allElements)
        {
            if (!ite.CurrentObjective.Achieved && ite.CurrentObjective.Open)
            {
                ite.transform.SetAsFirstSibling();
                Debug.Log("aaa");
            }
            // Only shown rows take the next colour, which keeps the stripes alternating among
            // visible rows.
            if (ite.gameObject.activeSelf)
            {
                ite.SetBorderColor(color1Active ? m_color1 : m_color2);
                color1Active = !color1Active;
                haveItems = true;
            }
        }

        if (!haveItems && !m_noItemsText.activeSelf)
            m_noItemsText.SetActive(true);
        else if (haveItems && m_noItemsText.activeSelf)
            m_noItemsText.SetActive(false);
    }
}
