/*
 * Singleton overlay that fades a CanvasGroup in to cover the screen and out again. FadeIn pauses
 * the game, blocks input beneath and starts the fade coroutine, and FadeOut reverses this.
 * m_faderEnabled makes a repeated call of either method do nothing, and a counter requests an
 * interstitial ad on every twelfth FadeIn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class ScreenFader : MonoBehaviourSingleton<ScreenFader> {

    CanvasGroup m_canvasGroup;

    public FaderMask Mask;
    [SerializeField]
    private float m_fadeInSpeed = 1f;

    bool m_faderEnabled = false;

    int m_showCounter = 0;

    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0f;
        m_canvasGroup.blocksRaycasts = false;

        Mask = GetComponentInChildren<FaderMask>(true);
    }

    public void FadeIn(){

        if (m_faderEnabled) return;

        // Stopping any running fade first keeps a fade-out coroutine from working against this
        // fade-in on alpha.
        StopAllCoroutines();
        StartCoroutine(FadeInEnumerator());

        Mask.DisableMask();

        MonoBehaviourSingleton<GameController>.Instance.Pause();

        m_canvasGroup.blocksRaycasts = true;
        m_faderEnabled = true;

        m_showCounter++;

        // Only FadeIn calls that pass the guard are counted, so the 12th, 24th and later multiples
        // trigger the ad.
        if (m_showCounter % 12 == 0)
        {
            AdController.Instance.ShowInterstitial(null);
        }

    }

    public void FadeOut(){

        if (!m_faderEnabled) return;

        StopAllCoroutines();
        StartCoroutine(FadeOutEnumerator());

        MonoBehaviourSingleton<GameController>.Instance.UnPause();
        m_canvasGroup.blocksRaycasts = false;
        m_faderEnabled = false;

    }

    IEnumerator FadeInEnumerator(){

        if (m_canvasGroup != null){
            while (m_canvasGroup.alpha < 1){
                // Each frame adds 0.05 times the speed, so at speed 1 alpha goes from 0 to 1 in 20
                // frames; alpha is then set to exactly 1.
                m_canvasGroup.alpha += 0.05f * m_fadeInSpeed;
                yield return null;
            }
            m_canvasGroup.alpha = 1;
        }
    }


    IEnumerator FadeOutEnumerator(){

        while (m_canvasGroup.alpha > 0)
        {
            m_canvasGroup.alpha -= 0.05f;
            yield return null;
        }
        m_canvasGroup.alpha = 0f;
    }


    // Update is called once per frame
    public void Update () {
        
    }
}
