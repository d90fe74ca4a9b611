/*
 * Declares a MonoBehaviour whose Start and Update are empty.
 */
using UnityEngine;
using NotifyMessage;

public class NotifyPivot : MonoBehaviour
{
	void Start() 
	{ 
	}
	void Update() {}
}
