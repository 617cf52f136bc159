/*
 * Holds an inspector-set point multiplier, default 0.5, which can be read but not set.
 */
using UnityEngine;

public class BonusMod : MonoBehaviour 
{
	[SerializeField]
	private float m_pointMultiplier = .5f;


	public float pointMultiplier
	{
		get { return m_pointMultiplier; }
	}
}
