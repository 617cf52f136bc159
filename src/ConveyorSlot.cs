/*
 * Holds at most one BlockBody, fits it to a size limit and gates pickup behind a short timer.
 * InsertBlock parents and scales the block and starts WaitTillDrop, which sets readyToGrab after
 * 0.5 s; TransferBlock hands the block to another parent and empties the slot. bounds gives the
 * square tap area, and SetTrigger forwards a trigger to every child Animator collected in Start.
 */
using System.Collections;
using UnityEngine;

public class ConveyorSlot : MonoBehaviour
{
    [SerializeField]
    private bool m_scaleBlock = true;
    [SerializeField]
    private float m_defaultScale = 0.9f;
    [SerializeField]
    private float m_maxWidth = 2.0f;
    private BlockBody m_block;
    private Animator[] m_animators;
    public bool readyToGrab = false;
    public GameObject ForceFieldLight;
    public BlockBody block { get { return m_block; } }

	    public Rect bounds
    {
        get
        {
			// A square with side 1.5 × m_maxWidth centred on the slot; with m_maxWidth 2 it is 3 ×
			// 3 units, reaching 1.5 to each side.
			var rect = new Rect(transform.position.x - (1.5f * m_maxWidth / 2), transform.position.y - (1.5f * m_maxWidth / 2), m_maxWidth * 1.5f, m_maxWidth * 1.5f);
            return rect;
        }
    }

    void Start()
    {
        m_animators = GetComponentsInChildren<Animator>();
    }

    public void SetTrigger(string trigger)
    {
        // notify any animators
        foreach (var animator in m_animators)
            animator.SetTrigger(trigger);
    }

    public bool HasABlock()
    {
      if (m_block == null)
      {
          return false;
      }
      else
      {
          return true;
      }
    }

    public void InsertBlock(BlockBody block)
    {
        var t = block.transform;
        // Assigning parent keeps the world position, so the local position and rotation are reset
        // right after.
        t.parent = transform;
        t.localPosition = Vector3.zero;
        t.rotation = Quaternion.identity;

        if (m_scaleBlock)
            t.localScale = GetScaleForBlock(block);
        else
            t.localScale = new Vector3(m_defaultScale, m_defaultScale, m_defaultScale);
        readyToGrab = false;
        StartCoroutine("WaitTillDrop");
        m_block = block;
    }

    public BlockBody TransferBlockCopy(Transform newParent)
    {
        // The copy is a new object placed in the menu; the slot keeps its own block.
        var block = Instantiate(m_block, m_block.transform.position, m_block.transform.rotation) as BlockBody;
        block.PlaceInMenu();
        block.transform.parent = newParent;
        return block;
    }

    public void TransferBlock(Transform newParent)
    {
        m_block.transform.parent = newParent;
        m_block = null;
    }

    public Vector3 GetScaleForBlock(BlockBody block)
    {
        var scaleToFit = GetScaleToFitMaxWidth(block);
        // The smaller of m_defaultScale and the fit ratio is used: with m_maxWidth 2, a 4-unit
        // sprite gives 0.5, while a 1-unit sprite's ratio of 2 is capped at 0.9. z stays 1.
        var scale = Mathf.Min(m_defaultScale, scaleToFit);
        return new Vector3(scale, scale, 1);
    }

    float GetScaleToFitMaxWidth(BlockBody block)
    {
        // get the block's size
        var sprites = block.GetComponentInChildren<SpriteRenderer>();
        var bounds = sprites.sprite.bounds;

        // Takes the larger scaled side of the first child sprite, so tall blocks are limited by
        // their height.
        var width = Mathf.Max(bounds.size.x * sprites.transform.localScale.x,
                              bounds.size.y * sprites.transform.localScale.y);

        return m_maxWidth / width;
    }
    
    public void TurnBeamLightOff()
    {
        ForceFieldLight.SetActive(false);
    }
    public void TurnOnBeam(bool value)
    {
        ForceFieldLight.SetActive(value);
    }
    public IEnumerator WaitTillDrop()
    {
        yield return new WaitForSeconds(.5f);
        readyToGrab = true;
    }
}
