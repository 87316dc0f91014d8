/*
 * Attaches a component whose Start and Update methods both do nothing.
 */
using UnityEngine;
using DG.Tweening;


public class CZMask : MonoBehaviour
{
	void Start ()
	{
    }

	void Update ()
	{
	}
}
