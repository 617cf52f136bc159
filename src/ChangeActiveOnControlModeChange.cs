/*
 * On an OnControlModeEnabled message, switches every listed object on and then every listed object
 * off, whatever the mode. An object that appears in both lists ends up inactive.
 */
using UnityEngine;

public class ChangeActiveOnControlModeChange : MonoBehaviour {

    [SerializeField]
    private GameObject[] m_toActivate;
    [SerializeField]
    private GameObject[] m_toDeactivate;

    private void OnControlModeEnabled(ControlMode mode) {

        foreach(var go in m_toActivate){
            go.SetActive(true);
        }

        foreach(var go in m_toDeactivate){
            go.SetActive(false);
        }
    }
}
