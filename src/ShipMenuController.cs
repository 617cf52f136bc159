/*
 * Switches among animated menus by playing Show on the new one and Hide on the current one,
 * tracking the shown index in m_curMenu. At start, when a last played level is known, it finds the
 * planet in the first menu that lists that level. It then selects that planet through
 * PlanetCameraController and marks its button as the last level. It also opens the dialog
 * announcing a newly unlocked power.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShipMenuController : MonoBehaviour
{	
	[SerializeField] private Animator[] m_menus;
	
	[SerializeField] private GameObject m_newPowerDialog;
	
	private int m_curMenu;

	private void Start()
	{
		if ( null != BackEnd.instance && string.Empty != BackEnd.instance.lastLevelPlayed )
		{
			if ( m_curMenu != 0 )
			{
				OpenMenu(m_menus[0]);	
			}
			
			List<PlanetBase> planets = m_menus[0].gameObject.FindComponentsInChildren<PlanetBase>();
			// Picks the first planet whose level list contains the last level's name.
			var planet = planets.FirstOrDefault(p => p.levels.Contains(BackEnd.instance.lastLevelPlayed));
			
			if ( null != planet )
			{
				PlanetCameraController controller = FindObjectOfType<PlanetCameraController>();
				controller.PlanetSelect(planet);
				
				var childButtons = planet.FindComponentsInChildren<ButtonLoadLevel>();
				// A button's Level is its index into the planet's levels list.
				var lastLevelButton = childButtons.FirstOrDefault(b => planet.levels[b.Level] == BackEnd.instance.lastLevelPlayed);
				controller.SetLastLevel(lastLevelButton.transform);
			}
		}
	}
	
	public void NextMenu()
	{
		// Wraps around: with 3 menus, index 2 goes to 0.
		int nextMenu = ( m_curMenu + 1 ) % m_menus.Length;
		
		m_menus[nextMenu].Play("Show");
		m_menus[m_curMenu].Play("Hide");
		
		m_curMenu = nextMenu;
	}
	
	public void PrevMenu()
	{
		// Adding the length keeps the value non-negative: from 0 with 3 menus, (0 - 1 + 3) % 3 =
		// 2.
		int nextMenu = ( m_curMenu - 1 + m_menus.Length ) % m_menus.Length;
		
		m_menus[nextMenu].Play("Show");
		m_menus[m_curMenu].Play("Hide");
		
		m_curMenu = nextMenu;	
	}
	
	public void OpenMenu(Animator menuObj)
	{
		Animator menu = menuObj.GetComponent<Animator>();
		
		// A menu is identified by its position in m_menus.
		int index = System.Array.IndexOf(m_menus, menu);
		
		m_menus[index].Play("Show");
		m_menus[m_curMenu].Play("Hide");
		
		m_curMenu = index;
	}
	
	public void ShowUnlockedPower(string powerName)
	{
		m_newPowerDialog.SetActive(true);
	}
}
