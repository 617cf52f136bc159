/*
 * While the dialog is enabled, turns off raycast blocking on every other CanvasGroup that had it
 * on, so only this dialog takes input. When the dialog is disabled, it restores exactly those
 * groups.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupDialog : MonoBehaviour
{
	private List<CanvasGroup> m_blockedCanvases;
	
	protected virtual void OnEnable()
	{
		CanvasGroup myGroup = GetComponent<CanvasGroup>();
		// FindObjectsOfType returns only active objects, so inactive canvases are left untouched.
		CanvasGroup[] allGroups = FindObjectsOfType<CanvasGroup>();
		m_blockedCanvases = new List<CanvasGroup>();
		foreach ( var group in allGroups )
		{
			if ( myGroup != group )
			{
				if ( group.blocksRaycasts )
				{
					group.blocksRaycasts = false;
					// Only groups changed here are remembered, so groups that were already not
					// blocking stay that way on restore.
					m_blockedCanvases.Add( group );
				}
			}
		}
	}
	
	protected virtual void OnDisable()
	{
		foreach ( var group in m_blockedCanvases )
		{
			// Skips groups that were destroyed while the dialog was open.
			if ( null != group )
			{
				group.blocksRaycasts = true;
			}
		}
		
		m_blockedCanvases.Clear();
	}
}
