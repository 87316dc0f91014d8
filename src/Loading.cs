/*
 * Fades a loading cover in and out by moving the image material's Vector1 value and the text's
 * CanvasGroup alpha together between 0 and m_fMax, at m_fSpeed per second. ShowLoading raises the
 * value and runs the stored callback once it reaches the top. HideLoading waits 0.2 s, then lowers
 * the value and hides the image when it reaches 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class Loading : MonoBehaviour {

    public Image    m_pImage;
    public Text     m_pText;
    private bool    bShow       = false;
    private bool    bHide       = false;
    private float   m_fMax      = 1.0f;
    /// <summary>
    /// At 2 per second, a full fade from 0 to 1 takes 0.5 s.
    /// </summary>
    private float   m_fSpeed    = 2.0f;

    private UEventListener.LoadingBC m_pLoadingBC;

    private void Start()
    {
        // Starts in the fully covered state.
        m_pImage.material.SetFloat("Vector1",       m_fMax);
        m_pText.GetComponent<CanvasGroup>().alpha   = 1.0f;
    }

    public void ShowLoading(UEventListener.LoadingBC pLoadingBC)
    {
        m_pImage.gameObject.SetActive(true);
        m_pLoadingBC    = pLoadingBC;
        bShow           = true;
    }

    public void HideLoading()
    {
        StartCoroutine(IEHideLoading());
    }

    IEnumerator IEHideLoading()
    {
        yield return new WaitForSeconds(0.2f);
        bHide = true;
    }
    
    private void Update()
    {
        // Hiding wins when both flags are set; each branch clamps to its end value and clears its
        // flag, so the callback runs once per show.
        if (bHide)
        {
            float f = m_pImage.material.GetFloat("Vector1");
            f -= (m_fSpeed * Time.deltaTime);
            if (f <= 0)
            {
                m_pImage.gameObject.SetActive(false);
                f       = 0;
                bHide   = false;
            }
            m_pImage.material.SetFloat("Vector1", f);
            m_pText.GetComponent<CanvasGroup>().alpha = f;
        }
        else if (bShow)
        {
            float f = m_pImage.material.GetFloat("Vector1");
            f += (m_fSpeed * Time.deltaTime);
            if (f >= m_fMax)
            {
                f       = m_fMax;
                bShow   = false;
                m_pLoadingBC?.Invoke();
            }
            m_pImage.material.SetFloat("Vector1", f);
            m_pText.GetComponent<CanvasGroup>().alpha = f;
        }
    }
}
