/*
 * Singleton that shows an error message: it sets the text, activates the container and fades the
 * screen in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorNotify : MonoBehaviourSingleton<ErrorNotify>
{

    public Text text;
    public GameObject container;

    public void ShowError(string errorText)
    {
        text.text = errorText;
        container.gameObject.SetActive(true);
        MonoBehaviourSingleton<ScreenFader>.Instance.FadeIn();
    }
}
