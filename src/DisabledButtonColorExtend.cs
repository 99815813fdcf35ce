/*
 * Mirrors a button's interactable flag onto extra graphics: listed images switch between an
 * enabled and a disabled color, and listed texts get full alpha or 0.2. Awake applies the current
 * flag once, and Update applies it again only when the flag differs from the last value it
 * applied.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DisabledButtonColorExtend : MonoBehaviour
{

    /// <summary>
    /// One image with its pair of colors; Set writes the color only when it differs from the target
    /// color.
    /// </summary>
    [System.Serializable]
    public class ButtonElement
    {
        [SerializeField]
        private Image m_image;

        [SerializeField]
        private Color m_enabledColor = Color.white;

        [SerializeField]
        private Color m_disabledColor = Color.white;

        public void Set(bool interactable)
        {
            if (interactable)
            {
                if (m_image.color != m_enabledColor)
                {
                    m_image.color = m_enabledColor;
                }
            }
            else
            {
                if (m_image.color != m_disabledColor)
                {
                    m_image.color = m_disabledColor;
                }
            }
        }
    }

    [SerializeField]
    private List<ButtonElement> m_list = new List<ButtonElement>();

    [SerializeField]
    private List<Text> m_texts = new List<Text>();

    private Button m_button;
    /// <summary>
    /// The interactable value applied last, compared every frame to detect a change.
    /// </summary>
    private bool m_interactable;

    private void Awake()
    {
        m_button = GetComponent<Button>();
        m_interactable = m_button.interactable;
        foreach (var bE in m_list)
        {
            bE.Set(m_interactable);
        }
        foreach (var text in m_texts)
        {
            var currentColor = text.color;
            // Only alpha changes, so each text keeps its own RGB color.
            currentColor.a = m_interactable ? 1f : 0.2f;
            text.color = currentColor;
        }
    }

    private void Update()
    {
        if (m_button.interactable != m_interactable)
        {
            m_interactable = m_button.interactable;
            foreach (var bE in m_list)
            {
                bE.Set(m_interactable);
            }
            foreach (var text in m_texts)
            {
                var currentColor = text.color;
                currentColor.a = m_interactable ? 1f : 0.2f;
                text.color = currentColor;
            }
        }
    }
}
