/*
 * Pause fades the screen in and shows the unpause button, and UnPause reverses both. The menu
 * pauses automatically when the application is suspended, unless the game is already paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private Button m_unpauseButton;

    private void Start()
    {
        m_unpauseButton.gameObject.SetActive(false);
    }

    public void Pause()
    {
        ScreenFader.Instance.FadeIn();
        m_unpauseButton.gameObject.SetActive(true);
    }

    public void UnPause()
    {
        ScreenFader.Instance.FadeOut();
        m_unpauseButton.gameObject.SetActive(false);
    }

    private void OnApplicationPause(bool p)
    {
        if(p && !GameController.Instance.IsPaused())
        {
            Pause();
        }
    }
}
