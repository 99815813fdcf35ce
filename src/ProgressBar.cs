/*
 * Shows a fill image and label, tinting the fill from a low to a high colour as it fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
	[SerializeField]
	private Image m_img;

	[SerializeField]
	private Text m_text;

	private Color m_highColor = Color.white;

	[SerializeField]
	private Color m_lowColor = Color.white;

	public void SetText(string s)
	{
		if (s != m_text.text)
		{
			m_text.text = s;
		}
	}

	public void SetProgress(float v)
	{
		m_img.fillAmount = v;
		m_img.color = Color.Lerp(m_lowColor, m_highColor, v);
	}

	public void SetColor(Color c)
	{
		m_highColor = c;
		// Reuses the current fill amount so the tint stays in step with it.
		m_img.color = Color.Lerp(m_lowColor, m_highColor, m_img.fillAmount);
	}
}
