using UnityEngine;

/// <summary>
/// Empty component with no behaviour. Adding it to a hero changes nothing.
/// </summary>
public class AttackType_5 : MonoBehaviour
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
