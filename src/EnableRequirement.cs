/*
 * Hides its game object at start, then shows or hides it whenever a requirement built from the
 * configured string reports a changed result.
 */
using UnityEngine;

public class EnableRequirement : MonoBehaviour
{

    [SerializeField]
    private string m_requirementString;

    [SerializeField]
    private bool m_disableWhenTrue;

    private Requirement m_requirement;

    void Start()
    {
        // With an empty string no requirement is built, so nothing will show the object again.
        if (m_requirementString != "" && m_requirement == null)
        {
            m_requirement = new Requirement(m_requirementString);
            m_requirement.OnRequirementResultChanged += OnRequirementChanged;
        }

        // The subscription outlives deactivation, so the requirement event can still turn the
        // object back on.
        this.gameObject.SetActive(false);
    }

    private void OnRequirementChanged(Requirement r)
    {
        // A passed check shows the object, or hides it when m_disableWhenTrue is set; a failed check
        // does the opposite.
        if (r.Check())
        {
            if (!m_disableWhenTrue)
            {
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
        else
        {
            this.gameObject.SetActive(m_disableWhenTrue);
        }
    }
}
