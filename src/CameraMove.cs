/*
 * Stores its starting position in Start; every other method is empty, so nothing moves.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour
{
    private Vector3 m_vPos;
    private Vector3 m_vInitPos;
    void Start()
    {
        m_vInitPos = transform.position;
    }

    void Update()
    {
        
    }

    void LateUpdate()
    {
    }
    public void OnStartMove()
    {
    }
}
