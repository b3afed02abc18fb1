/*
 * Empty component: Start and Update have no bodies, so it does nothing.
 */
using UnityEngine;
using DG.Tweening;

public class EnemyController : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
