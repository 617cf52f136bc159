/*
 * Clones each configured block template at the crate's position, activates the clones and returns
 * them in template order.
 */
using UnityEngine;
using System;

public class BonusCrate : MonoBehaviour {

	[SerializeField]
	private BlockBody[] m_blocks;

	public BlockBody[] InstantiateBlocks() {
		return Array.ConvertAll(m_blocks, blockTemplate => {
			BlockBody block = Instantiate(blockTemplate, transform.position, Quaternion.identity) as BlockBody;
			block.gameObject.SetActive(true);
			return block;
		});
	}
}
