/*
 * Turns the main camera 180 degrees on Awake, so the level shows upside down.
 */
using UnityEngine;

public class UpsidedownLevelController : BonusMod {

    void Awake()
    {
        Camera.main.transform.localRotation = Quaternion.Euler(0, 0, 180);
    }
}
