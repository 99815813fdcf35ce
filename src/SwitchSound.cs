/*
 * Sound toggle button: Start loads the shared static AllowSounds flag from the PlayerPrefs key
 * "sounds", defaulting to on, and each click flips it, saves it and relabels the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwitchSound : MonoBehaviour 
{
	public static bool AllowSounds = true;

	public Text m_text;
	private Button m_button;

	// Use this for initialization
	void Start ()
	{
		m_button = GetComponent<Button>();
		m_button.onClick.AddListener(OnClick);
		
		AllowSounds = Convert.ToBoolean(PlayerPrefs.GetInt("sounds", 1));

		m_text.text = AllowSounds ? "SOUNDS ON" : "SOUNDS OFF";
	}

	void OnClick()
	{
		AllowSounds = !AllowSounds;
		PlayerPrefs.SetInt("sounds", Convert.ToInt16(AllowSounds));
		m_text.text = AllowSounds ? "SOUNDS ON" : "SOUNDS OFF";
	}

}
