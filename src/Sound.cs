/*
 * Wraps the AudioSource on the same object. Play loads a clip from Resources and starts it, and
 * OnDestroy reports the object to the SoundManager so it leaves the effect list.
 */
using UnityEngine;


public class Sound : MonoBehaviour
{
    private    AudioSource    m_pSoundPlay;

    private void Awake()
    {
        // The AudioSource must be added before this component, and SoundManager adds it first.
        m_pSoundPlay = transform.GetComponent<AudioSource>();

    }
    void Start ()
    {
       
    }

    void Update ()
    {
    }

    public void Play(string str, bool bLoop = false)
    {
        AudioClip p = Resources.Load<AudioClip>(str);
        m_pSoundPlay.clip = p;
        m_pSoundPlay.Play();
        // Loop is set after Play and still applies to the clip that is already running.
        m_pSoundPlay.loop = bLoop;
        if (!bLoop)
        {
            // A non-looping sound destroys itself once its clip has played (after 5 s with no clip).
            Destroy(gameObject, p ? p.length : 5.0f);

        }
    }

    private void OnDestroy()
    {
        // Skips the manager when HippieManager.Instance is null.
        if (gameObject != null && HippieManager.Instance != null)
        {
            HippieManager.Instance.m_pSoundManager.StopSoundEffect(gameObject);
        }
    }

    public void SetVolume(float fVolume)
    {
        m_pSoundPlay.volume = fVolume;
    }

    public void StopSound()
    {
        if (m_pSoundPlay)
        {
            m_pSoundPlay.Stop();
        }
    }

}
