using DG.Tweening;
using UnityEngine;

/// <summary>
/// Has only empty Start and Update, so subclasses gain no shared behaviour from it.
/// </summary>
public class BaseMonoBehaviour : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
