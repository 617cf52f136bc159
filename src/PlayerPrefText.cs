/*
 * Writes an integer PlayerPrefs value into a Text once at start, through a format string.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPrefText : MonoBehaviour
{
	[SerializeField] private Text m_text;
	[SerializeField] private string m_id;
	[SerializeField] private string m_format = "{0}";
	
	public void Start()
	{
		if (null == m_text)
		{
			m_text = GetComponent<Text>();
		}
		
		// A missing key reads as 0. With the format "{0} pts" and a value of 12, the text becomes
		// "12 pts".
		m_text.text = string.Format(m_format, PlayerPrefs.GetInt(m_id, 0));
	}
}
