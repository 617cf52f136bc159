/*
 * A component with no members; attaching it adds no behaviour of its own.
 */
using UnityEngine;

public class StructureSpriteLoader : MonoBehaviour
{
	
}
