using UnityEngine;

public class GameHudController : MonoBehaviour {
    /// <summary>
    /// Recorded once in Awake, so hiding and showing always return to the original spot instead of
    /// drifting.
    /// </summary>
    private Vector3 m_startPosition;
    [SerializeField] private float m_hideDistance = 0.5f;
	
	void Awake() {
        m_startPosition = transform.position;	
	}

    void OnBlockSelected() {
        // Slides down by m_hideDistance over 0.5 seconds.
        iTween.MoveTo(gameObject, m_startPosition + Vector3.down * m_hideDistance, 0.5f);
    }

    void OnBlockDeselected() {
        iTween.MoveTo(gameObject, m_startPosition, 0.5f);
    }

    /// <summary>The HUD's cancel control while an ability is in use: the current mode gives it up.</summary>
    public void CancelAbility()
    {
        ControlMode.current.Cancel();
    }

    public void OnCountdownEnd()
    {
        GetComponent<Animator>().Play("Leave");
    }
}
