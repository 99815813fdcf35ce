/*
 * Floating progress popups keyed by id, kept in one shared static list. Get returns the view with
 * that id or spawns one from a resource near the mouse. Each frame a view waits out its hide
 * delay, then fades, and once invisible leaves the list and destroys itself; while it stays it
 * pushes overlapping views below itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressView : MonoBehaviour
{
	private string m_id;

	[SerializeField]
	private Text m_name;

	[SerializeField]
	private Image m_progress;

	[SerializeField]
	private Text m_progressText;

	[SerializeField]
	private CanvasGroup m_canvasGroup;

	[SerializeField]
	private Image m_border;

	[SerializeField]
	private Collider2D m_collider;

	private float m_hideDelay;

	/// <summary>
	/// Get adds to this list; Update removes a view before destroying it.
	/// </summary>
	private static List<ProgressView> m_viewsPool = new List<ProgressView>();

	public bool AllowHide { get; set; }

	public void Awake()
	{
		m_name.gameObject.SetActive(value: false);
	}

	public void OnEnable()
	{
		// Resets the fade so the view starts fully visible with no delay.
		DelayHide();
		AllowHide = true;
	}

	public void DelayHide(float value = 0f)
	{
		m_hideDelay = value;
		m_canvasGroup.alpha = 1f;
	}

	public void SetName(string s)
	{
		// An empty string hides the name label; any other string shows it.
		if (s == "" && m_name.gameObject.activeSelf)
		{
			m_name.gameObject.SetActive(value: false);
		}
		else if (s != "" && !m_name.gameObject.activeSelf)
		{
			m_name.gameObject.SetActive(value: true);
		}
		if (m_name.text != s)
		{
			m_name.text = s;
		}
	}

	public void SetText(string s)
	{
		if (m_progressText.text != s)
		{
			m_progressText.text = s;
		}
	}

	public void SetProgress(float p)
	{
		m_progress.fillAmount = p;
	}

	public void SetColor(Color c)
	{
		m_progress.color = c;
		Color color = c;
		color.a = m_border.color.a;
		m_border.color = color;
	}

	private void Update()
	{
		if (AllowHide)
		{
			// Alpha only falls after the delay is used up; at one unit per second, a fade from
			// full alpha takes about one second.
			if (m_hideDelay <= 0f)
			{
				m_canvasGroup.alpha -= Time.deltaTime;
			}
			else
			{
				m_hideDelay -= Time.deltaTime;
			}
			if (m_canvasGroup.alpha <= 0f)
			{
				base.gameObject.SetActive(value: false);
				// Removed from the pool before Destroy so Get and overlap checks stop finding it.
				m_viewsPool.Remove(this);
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
		}
		else
		{
			m_canvasGroup.alpha = 1f;
		}
		CheckViewOverlaps();
	}

	private void CheckViewOverlaps()
	{
		foreach (ProgressView item in m_viewsPool)
		{
			if (item == this)
			{
				continue;
			}
			RectTransform otherRect = item.transform as RectTransform;
			RectTransform ownRect = base.transform as RectTransform;
			if ((otherRect.rect.width != 0f) & (ownRect.rect.height != 0f) && RectOverlaps(otherRect, ownRect))
			{
				Vector3 localPosition = item.transform.localPosition;
				// Places the other view just under this one, 7% of this view's height beyond it;
				// e.g. height 100 at y 0 moves it to y -107.
				localPosition.y = ownRect.localPosition.y - ownRect.rect.height * 1.07f;
				item.transform.localPosition = localPosition;
			}
		}
	}

	private bool RectOverlaps(RectTransform rectTrans1, RectTransform rectTrans2)
	{
		// Builds the rects from local position and size only, ignoring pivot and anchors.
		Rect rect1 = new Rect(rectTrans1.localPosition.x, rectTrans1.localPosition.y, rectTrans1.rect.width, rectTrans1.rect.height);
		Rect rect2 = new Rect(rectTrans2.localPosition.x, rectTrans2.localPosition.y, rectTrans2.rect.width, rectTrans2.rect.height);
		return rect1.Overlaps(rect2);
	}

	public static ProgressView Get(string id, bool createNew = true)
	{
		ProgressView progressView = null;
		if (id == "")
		{
			return null;
		}
		progressView = m_viewsPool.Find((ProgressView a) => a.m_id == id);
		if (progressView == null && createNew)
		{
			progressView = (UnityEngine.Object.Instantiate(Resources.Load("ProgressView")) as GameObject).GetComponent<ProgressView>();
			progressView.gameObject.transform.SetParent(GameObject.Find("ProgressViews").transform, worldPositionStays: false);
			// The spawn point is the mouse in world space, raised by 0.6 and flattened to z 0.
			Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			position.z = 0f;
			position.y += 0.6f;
			progressView.transform.position = position;
			progressView.m_id = id;
			m_viewsPool.Add(progressView);
		}
		return progressView;
	}
}
