/*
 * Every frame, writes the owned count of each power-up into the child Text elements. The texts are
 * sorted by object name so the i-th text lines up with Powerups.All[i].
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MasterTubeController : MonoBehaviour
{
	
	private Text[] _ButtonTexts;
	
	private void Start()
	{
		_ButtonTexts = GetComponentsInChildren<Text>();
		// Name order defines the mapping, and there must be at least as many Text children as
		// power-ups.
		Array.Sort(_ButtonTexts, (i1,i2) => i1.gameObject.name.CompareTo(i2.gameObject.name));
	}
	
	private void Update()
	{
		for (int i = 0; i < Powerups.All.Length; ++i)
		{
			_ButtonTexts[i ].text = StoreData.InventoryCount(Powerups.All[i ]).ToString();
		}
	}	
}
