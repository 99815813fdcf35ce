/*
 * Plays the assigned clip on pointer down, before release, when sounds are allowed and a Button or
 * Toggle on the same object is interactable. An object with neither component never plays.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlaySoundOnClick : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
{
    public AudioClip m_sound;
    
    AudioSource m_source;
    UnityEngine.UI.Button m_button;
    UnityEngine.UI.Toggle m_toggle;

    private void Awake()
    {
        m_source = GetComponent<AudioSource>();
        m_button = GetComponent<UnityEngine.UI.Button>();
        m_toggle = GetComponent<UnityEngine.UI.Toggle>();

        // Turning off playOnAwake stops the clip from playing when the source is enabled.
        m_source.playOnAwake = false;
        m_source.clip = m_sound;
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(gameObject.activeSelf && SwitchSound.AllowSounds)
        {
            if((m_button != null && m_button.interactable) || (m_toggle != null && m_toggle.interactable))
            {
                m_source.Play();    
            }
        }

    }
}
