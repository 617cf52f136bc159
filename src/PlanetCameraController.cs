/*
 * Drives the planet-select camera between a per-planet view, a map view and a zoomed view. It
 * tracks the current planet in m_curPlanet and keeps a state value that gates Move. Steps to a
 * neighbouring planet go through MoveTo, which shows the unlock dialog for a locked planet and
 * otherwise acts according to the state. ShipMenuController calls PlanetSelect and SetLastLevel to
 * pick the planet shown and to mark the last level played. The saved planet index is loaded in
 * Awake, while the static Instance is set only in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlanetCameraController : MonoBehaviour
{
	private enum State
	{
		Idle,
		Moving,
		Map,
		Zoom,
	}
	
	[SerializeField] private List<GameObject> m_planets = new List<GameObject>();
	
	[SerializeField] public int currentPlanetIndex;
	[SerializeField] private FollowTransform m_lastLevelIcon;
	
	[SerializeField] private GameObject m_mapView;
	[SerializeField] private GameObject m_planetView;
	
	[SerializeField] private GameObject m_unlockPlanetDialog;
	
	[SerializeField] private Vector3 m_zoomPosition;
	[SerializeField] private Vector3 m_mapPosition;
	
	/// <summary>
	/// Gates Move: only Idle allows stepping to another planet.
	/// </summary>
	private State m_state = State.Idle;

	[SerializeField] private Transform m_leftHolder;
	[SerializeField] private Transform m_centerHolder;
	[SerializeField] private Transform m_rightHolder;
	
	[SerializeField] private GameObject m_curPlanet;
	[SerializeField] private GameObject m_nextPlanet;
	
	[SerializeField] private Vector3 m_cameraOffset;
	
	public static PlanetCameraController Instance;
	
	public GameObject currentPlanet
	{
		get
		{
			return m_curPlanet;
		}
	}
	
	private void Awake()
	{
		// Loads the saved planet first, so CurrentPlanet holds it when it is copied to the index.
		SaveManager.LoadCurrentPlanet();
		
		currentPlanetIndex = SaveManager.CurrentPlanet;
	}
	
	private void Start()
	{
		// Assigned in Start, so other objects cannot rely on it during their own Awake.
		Instance = this;
	}
	
	private void TeleportTo(int planet)
	{
		TeleportTo(m_planets[planet]);
	}
	
	private void TeleportTo(GameObject planetObj)
	{
		// Moves this object, not Camera.main, to the planet's position plus the fixed offset.
		transform.position = planetObj.transform.position + m_cameraOffset;
		m_curPlanet = planetObj;
	}
	
	public void Move(int direction)
	{
		if (State.Idle != m_state)
		{
			return;
		}
		
		int curIndex = m_planets.IndexOf(m_curPlanet);
		// Clamped to the list bounds, so stepping past either end does nothing: at index 0 with
		// direction -1 the target stays 0 and no move happens.
		int nextIndex = Mathf.Clamp(curIndex + direction, 0, m_planets.Count - 1 );
		
		if ( curIndex != nextIndex )
		{
			MoveTo(nextIndex);
		}
	}
	
	private void MoveTo(int planet)
	{
		MoveTo(m_planets[planet]);
	}
	
	private void OnMoveComplete(GameObject target)
	{
		// Puts the state back to Idle so Move accepts input again, and adopts m_nextPlanet as the
		// current planet.
		m_state = State.Idle;
		m_curPlanet = m_nextPlanet;
	}
	
	public void MoveTo(GameObject planetObj)
	{
		int planet = m_planets.IndexOf(planetObj);
		
		Debug.Log("MoveTo " + planetObj.name + " " + planet);
		
		PlanetBase basePlanet = m_planets[planet].GetComponent<PlanetBase>();
		// A locked planet opens the unlock dialog instead of moving. The dialog gets a purchase
		// item id and a callback that unlocks this planet.
		if ( !basePlanet.IsPlanetUnlocked() )
		{
			m_unlockPlanetDialog.SetActive(true);
			
			UnlockPlanet unlocker = m_unlockPlanetDialog.FindComponentInChildren<UnlockPlanet>();
			// The item id is "unlock_planet_" followed by the planet's name.
			unlocker.itemId = "unlock_planet_" + basePlanet.planetName;
			unlocker.PlanetUnlocked = () =>
			{
				basePlanet.UnlockPlanet();
			};
			
			return;
		}
		
		// In Idle the camera goes to an unlocked target; while Moving it is ignored.
		if (m_state == State.Idle)
		{
			TeleportTo(planet);
		}
		else if (m_state == State.Map)
		{
			ZoomView(planet);
		}
		else if (m_state == State.Zoom)
		{
			SetZoomedPlanet(planet);
		}
	}
	
	[ContextMenu("Map View")]
	public void MapView()
	{
		// In Map, later MoveTo calls zoom instead of teleporting, and Move is blocked.
		m_state = State.Map;
		
		m_planetView.SetActive(false);
		m_mapView.SetActive(true);
		
		Camera.main.transform.position = m_mapPosition;
		Camera.main.transform.rotation = Quaternion.identity;
	}
	
	[ContextMenu("Zoom View")]
	public void ZoomView(int planet)
	{
		m_state = State.Zoom;
		
		Vector3 target = new Vector3(m_planets[planet].transform.position.x, m_planets[planet].transform.position.y, 0);
		
		// The camera ends at x 0, the planet's y and z -11, with identity rotation.
		Camera.main.transform.position = target;
		
		Camera.main.transform.position = new Vector3(0, Camera.main.transform.position.y, -11);
		
		Camera.main.transform.rotation = Quaternion.identity;
		
		SetZoomedPlanet(planet);
	}
	
	private void SetZoomedPlanet(int planet)
	{	
	}
	
	public void PlanetSelect(PlanetBase p)
	{
		// Only records the index and swaps the views; m_state and the camera stay as they are.
		currentPlanetIndex = p.index;
		
		m_planetView.SetActive(true);
		m_mapView.SetActive(false);
	}
	
	public void SetLastLevel(Transform level)
	{
		// Shows the last-level icon and gives its FollowTransform the level transform as its
		// target.
		m_lastLevelIcon.gameObject.SetActive(true);
		m_lastLevelIcon.target = level;
	}
}
