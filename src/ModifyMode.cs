/*
 * Changes a tapped block's type to the configured type, spawns an optional effect, and then defers
 * to the base selection handling.
 */
using UnityEngine;

public class ModifyMode : SelectBlockMode
{
	[SerializeField]
	private GameObject m_effectPrefab;
	[SerializeField]
	private string m_targetType = string.Empty;

	protected override void BlockSelected(InputTouch touch, BlockBody block)
	{
		// With the default empty target, the block's type becomes empty.
		block.blockType = m_targetType;
		if (m_effectPrefab != null) {
			Instantiate(m_effectPrefab, touch.worldPosition, Quaternion.identity);
		}
		base.BlockSelected(touch, block);
	}
}
