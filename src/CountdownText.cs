/*
 * Starts a countdown display by activating the number object for the given count, and plays the
 * Animator's Count1 state on OnCountdownBegin.
 */
using System;
using UnityEngine;

public class CountdownText : MonoBehaviour {
    [SerializeField] private GameObject[] m_numbers;

    [SerializeField] [ReactionField] private UnityEngine.Object m_countReaction;

    private int m_count;

    private Action m_completedCallback;

    public void Play(int count, Action completedCallback) { 
        Debug.Log("PLAY");
        m_completedCallback = completedCallback;
        PlayCount(count);
    }


    public void OnCountdownBegin()
    {
        GetComponent<Animator>().Play("Count1");
    }

    private void PlayCount(int count)
    {
        this.gameObject.SetActive(true);
        m_count = count;
        // The count is 1-based, so it must be between 1 and m_numbers.Length; a count of 3
        // activates m_numbers[2].
        m_numbers[m_count - 1].SetActive(true);
    }
}
