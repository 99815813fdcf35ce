/*
 * Shows a text notification that fades in as soon as it is enabled, waits, fades out, and then
 * deactivates itself once its alpha is zero. The text is either a localized, upper-cased label
 * followed by free text, or free text alone, and both border images share one color.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class CommonNotification : MonoBehaviour
{
    [SerializeField]
    private float m_fadeInSpeed = 1f;

    [SerializeField]
    private float m_fadeOutSpeed = 1f;

    [SerializeField]
    private float m_fadeOutDelay = 3f;

    private CanvasGroup m_canvasGroup;

    [SerializeField]
    private Text m_text;

    [SerializeField]
    private Image m_leftBorder;

    [SerializeField]
    private Image m_rightBorder;

    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0.0f;
    }

    private void OnEnable()
    {
        // StartCoroutine runs FadeIn up to its first yield at once, so with a positive fade-in
        // speed the alpha is above zero before Update can check it and turn the object off.
        StartCoroutine(FadeIn());
    }

    public void SetText(string id1, string text)
    {
        this.m_text.text = LanguageController.GetStringByID(id1).ToUpper() + " " + text;
        this.gameObject.name = id1;
    }

    public void SetText(string text)
    {
        this.m_text.text = text;
    }

    public void SetColor(Color c)
    {
        m_leftBorder.color = m_rightBorder.color = c;
    }

    IEnumerator FadeIn()
    {
        while (m_canvasGroup.alpha < 1.0f)
        {
            // Each frame adds 0.05 times the speed, so with the default speed of 1 the fade-in
            // takes 20 frames.
            m_canvasGroup.alpha += 0.05f * m_fadeInSpeed;
            yield return null;
        }

        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(m_fadeOutDelay);

        while (m_canvasGroup.alpha > 0.0f)
        {
            m_canvasGroup.alpha -= 0.05f * m_fadeOutSpeed;
            yield return null;
        }
    }

    public void Update()
    {
        if (m_canvasGroup.alpha == 0.0f && this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }
    }
}
