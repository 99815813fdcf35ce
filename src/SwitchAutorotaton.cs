/*
 * Button that toggles screen autorotation and keeps the choice in PlayerPrefs under
 * "lock_autorotation". Awake reads the stored flag, Start applies it, and each click flips it.
 * Locking turns off all four autorotate directions and also stores the current orientation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SwitchAutorotaton : MonoBehaviour
{
	private bool lockRotation;

	public string lockedButtonTextID;
	public string unlockedButtonTextID;
	public Text m_text;
	private Button m_button;

	void Awake()
	{
		m_button = GetComponent<Button>();
		m_button.onClick.AddListener(OnClick);

		// Any nonzero stored int counts as locked, and a missing key defaults to 0, which means
		// unlocked.
		lockRotation = Convert.ToBoolean(PlayerPrefs.GetInt("lock_autorotation", 0));
	}

	void Start()
	{
		if (lockRotation)
			Lock();
		else
			UnLock();
	}

	void Lock()
	{
		PlayerPrefs.SetInt("lock_autorotation", Convert.ToInt16(1));
		PlayerPrefs.SetInt("screen_orientaton", (int)Screen.orientation);
		lockRotation = true;
		// The label shows the field's string exactly as set.
		m_text.text = lockedButtonTextID;
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
	}

	void UnLock()
	{
		PlayerPrefs.SetInt("lock_autorotation", Convert.ToInt16(0));
		lockRotation = false;
		m_text.text = unlockedButtonTextID;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
	}

	void OnClick()
	{
		if (lockRotation)
			UnLock();
		else
			Lock();		
	}
}
