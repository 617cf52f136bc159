/*
 * Scrolls a vertical ScrollRect so a chosen menu panel comes into view, turning the panel's
 * anchored y offset into a normalized scroll position.
 */
using UnityEngine;

public class AchievementMenuController : MonoBehaviour
{
	[SerializeField] private RectTransform[] m_achievementMenus;
	[SerializeField] private UnityEngine.UI.ScrollRect m_scroll;
	[SerializeField] private RectTransform m_scrollPanel;
	[SerializeField] private RectTransform m_maskPanel;
	
	private void Start()
	{
	}
	
	public void ZoomToMenu(RectTransform menu)
	{
		// This is how far the menu sits below the top, as a fraction of the scrollable range,
		// flipped because 1 is the top. With y -300, a panel height of 1000 and a mask height of
		// 400, the result is 1 - 300/600 = 0.5.
		float n = 1f - -menu.anchoredPosition.y / (m_scrollPanel.rect.height - m_maskPanel.rect.height);
		n = Mathf.Clamp01(n);
		m_scroll.verticalNormalizedPosition = n;
	}
}
