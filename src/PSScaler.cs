/*
 * Gives every active ParticleSystem under this object, itself included, Local scaling mode and a
 * uniform localScale of psScaleFloat, so each effect is sized by its own transform. Reset applies
 * this in the editor when the component is added or reset, and Start applies it again at runtime.
 */
using UnityEngine;

public class PSScaler : MonoBehaviour
{
    public float psScaleFloat = 1.0f;
    ParticleSystem[] ps;
    private void Reset()
    {
        ParticleSystem[] vSystem = transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem s in vSystem)
        {
            var main = s.main;
            main.scalingMode  = ParticleSystemScalingMode.Local;
            s.transform.localScale = new Vector3(psScaleFloat, psScaleFloat, psScaleFloat);
            Debug.Log("------------->");
        }
        
    }

    void Start()
    {
        ParticleSystem[] vSystem = transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem s in vSystem)
        {
            var main = s.main;
            main.scalingMode  = ParticleSystemScalingMode.Local;
            s.transform.localScale = new Vector3(psScaleFloat, psScaleFloat, psScaleFloat);
            Debug.Log("------------->");
        }
    }
}
