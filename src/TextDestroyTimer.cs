using UnityEngine;

/// <summary>
/// A DestroyTimer that shows the seconds left in a TextMesh under its object.
/// </summary>
public class TextDestroyTimer : DestroyTimer
{
    private TextMesh m_text;
    private float m_left;

    protected override void Start()
    {
        base.Start();
        m_text = GetComponentInChildren<TextMesh>();
        m_left = timer;
    }

    void Update()
    {
        m_left -= realtime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_text != null)
        {
            m_text.text = Mathf.CeilToInt(Mathf.Max(m_left, 0f)).ToString();
        }
    }
}
