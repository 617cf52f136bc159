/*
 * Base for tutorial scripts: Awake caches the Conveyor, the PlacementMode and the "Pause Button"
 * object, and passes the serialized block-return setting to the conveyor.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	[SerializeField]
	protected bool m_hideBlockPreview;
	[SerializeField]
	protected bool m_disableBlockReturn;
	protected Conveyor m_conveyor;
	protected PlacementMode m_placementMode;
	protected GameObject m_pauseButton;

	protected virtual void Awake()
	{
		m_conveyor = FindObjectOfType<Conveyor>();
		m_placementMode = FindObjectOfType<PlacementMode>();
		m_conveyor.disableBlockReturn = m_disableBlockReturn;
		m_pauseButton = GameObject.Find("Pause Button");
	}
}
