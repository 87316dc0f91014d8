/*
 * Creates one GameObject per sound under SoundParent, each with an AudioSource and a Sound, and
 * tracks effects in vSoundEffect and the music in m_pBGM. m_bSound blocks new effects, and
 * SetSound(false) also stops existing ones; m_bMusic only mutes or restores the music volume.
 * Sound.OnDestroy calls StopSoundEffect, so effects that destroy themselves also leave the list.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A plain class. Init must run before PlaySoundEffect, and the scene needs a "SoundParent" object,
/// or Find returns null and the parenting throws.
/// </summary>
public class SoundManager
{
    private GameObject      m_pBGM;
    private List<GameObject> vSoundEffect;

    private bool m_bSound   = true;
    private bool m_bMusic   = true;

    public void Init()
    {
        vSoundEffect        = new List<GameObject>();
    }

    public GameObject PlaySoundEffect(string strSoundEffect, bool bLoop = false)
    {
        if (!m_bSound) {
                // Callers get null while sound is off.
                return null;
        }
        GameObject oSoundParent = GameObject.Find("SoundParent");
        GameObject pSoundEffect = new GameObject();
        pSoundEffect.transform.parent   = oSoundParent.transform;
        // The AudioSource goes on first so that Sound.Awake, which AddComponent runs, finds it.
        pSoundEffect.AddComponent<AudioSource>();
        //默认2D
        pSoundEffect.AddComponent<Sound>();
        vSoundEffect.Add(pSoundEffect);
        pSoundEffect.GetComponent<Sound>().Play(strSoundEffect, bLoop);
        return pSoundEffect;
    }

    //播放背景音乐
    public void PlayBGM(string strBGM, bool bLoop = true)
    {
        // Only one music object exists at a time.
        StopBGM();
        GameObject obj  = GameObject.Find("SoundParent");
        m_pBGM          = new GameObject();
        m_pBGM.transform.parent         = obj.transform;
        m_pBGM.AddComponent<AudioSource>();
        m_pBGM.AddComponent<Sound>();
        // bLoop defaults to true here, so Sound.Play does not schedule the music object's
        // destruction.
        m_pBGM.GetComponent<Sound>().Play(strBGM, bLoop);
        m_pBGM.GetComponent<Sound>().SetVolume(0.5f);
        if (!m_bMusic)
        {
            // Music that is switched off still plays at volume 0, so SetMusic(true) can bring it
            // back.
            m_pBGM.GetComponent<Sound>().SetVolume(0.0f);
        }
    }

    public void StopAllSoundEffect()
    {
        for (int i = 0; i < vSoundEffect.Count; i++)
        {
            Object.Destroy(vSoundEffect[i]);
        }
        vSoundEffect.Clear();
    }

    public void StopSoundEffect(GameObject pObj)
    {
        for (int i = 0; i < vSoundEffect.Count; i++)
        {
            if (pObj == vSoundEffect[i])
            {
                // The loop stops after the first match, so the index shift caused by Remove does
                // not matter.
                vSoundEffect.Remove(vSoundEffect[i]);
                Object.Destroy(pObj);

                break;
            }
        }
       
    }

    public void StopBGM()
    {
        if (m_pBGM)
        {
            Object.Destroy(m_pBGM);
        }
    }

    public void StopAll()
    {
        StopAllSoundEffect();
        StopBGM();
    }

    //设置音效
    public void SetSound(bool bON)
    {
        m_bSound    = bON;
        if (!m_bSound)
        {
            // Turning sound off clears every playing effect; turning it back on affects only new
            // effects.
            StopAllSoundEffect();
        }
    }

    //设置音乐
    public void SetMusic(bool bON)
    {
        m_bMusic    = bON;
        if (m_pBGM)
        {
            if (!m_bMusic)
            {
                m_pBGM.GetComponent<Sound>().SetVolume(0.0f);
            }
            else
            {
                // Back to the volume PlayBGM starts it at.
                m_pBGM.GetComponent<Sound>().SetVolume(0.5f);
            }
        }
    }
}
