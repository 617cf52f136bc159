/*
 * Exposes a SpriteRenderer: the assigned one when set, otherwise the required SpriteRenderer on
 * this object.
 */
using UnityEngine;
using System.Linq;									// needed for dictionary fun

[RequireComponent(typeof(SpriteRenderer))]
public class BlockTintedSprite : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer m_sprite;

    public SpriteRenderer sprite { get { return m_sprite == null ? GetComponent<SpriteRenderer>() : m_sprite; } }

}
