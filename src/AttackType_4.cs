/*
 * Both methods are empty, so this component adds no behaviour when attached.
 */
using UnityEngine;

public class AttackType_4 : MonoBehaviour
{
    void Start()
    {
       
    }

    void Update()
    {
       
    }
}
