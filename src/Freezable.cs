/*
 * Makes a Rigidbody2D kinematic while at least one StasisBlock holds it, recording each freeze
 * source with its distance. Freeze returns true only for the first source. Unfreeze returns true
 * only when the last one is removed, which also sets gravityScale to 1 and resets freezeDistance
 * to -1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(Rigidbody2D))]
public class Freezable : MonoBehaviour, IFreezable {

    protected struct FreezeState {
        public StasisBlock freezer;
        public int distance;
    }

    protected List<FreezeState>	m_freezers   = new List<FreezeState>();
    public int m_freezeDistance = -1;
    public int freezeDistance { get { return m_freezeDistance; } }

    public bool isFrozen { get { return m_freezers.Count > 0; } }

    public  virtual bool    Freeze(StasisBlock freezer, int distance) {
        // store off freeze source
        m_freezers.Add(new FreezeState() { freezer = freezer, distance = distance });
        // freezeDistance is the largest distance among the holders: entries at 2 and 5 give 5.
        m_freezeDistance = m_freezers.Max(fs => fs.distance);
        if (m_freezers.Count == 1) {
            // disable physics
            GetComponent<Rigidbody2D>().isKinematic = true;
            return true;
        } else
            return false;
    }

    /// <summary>
    /// Removes every entry of that freezer at once, so a source added twice is released by one
    /// call.
    /// </summary>
    public virtual bool Unfreeze(StasisBlock freezer) {

        // DO NOT GO FURTHER IF WE ALREADY NAYLED 
        if (this == null)
            return false;

        // restore physics
        m_freezers.RemoveAll(fs => fs.freezer == freezer);
        if (m_freezers.Count == 0) {
            // enable physics
            GetComponent<Rigidbody2D>().isKinematic = false;
            GetComponent<Rigidbody2D>().gravityScale = 1; 
            m_freezeDistance = -1;
            return true;
        } else {
            m_freezeDistance = m_freezers.Max(fs => fs.distance);
            Debug.Log("UNfreeze " + name + " : " + m_freezers.Count);
            return false;
        }
    }

}
