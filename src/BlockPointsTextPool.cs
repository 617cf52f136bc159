/*
 * Pops up floating score text and bonus icons at world positions and recycles their GameObjects
 * through pools. Each Play method takes an object from a pool, or clones a template when the pool
 * is empty, places it, and starts a reaction. The reaction's completion callback stops it,
 * deactivates it and puts it back into its pool. Text, destruction icons and the eight bonus icon
 * pools are kept apart, so each pool only holds clones of one template.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockPointsTextPool : SingletonBehaviour<BlockPointsTextPool> {
    [SerializeField] GameObject m_textToClone;

    [ReactionField]
    [SerializeField] UnityEngine.Object m_plusReaction;

    [ReactionField]
    [SerializeField] UnityEngine.Object m_minusReaction;

    /// <summary>
    /// Number of bonus tiers per sign: plus icons use icon pools 0 to 3 and minus icons use pools 4
    /// to 7, so each icon array and its four reactions must line up with these tiers.
    /// </summary>
    private const int NumIconLevels = 4;
    [SerializeField] GameObject[] m_plusIcons = new GameObject[NumIconLevels];
    [ReactionField]
    [SerializeField] UnityEngine.Object m_plusIconReaction;
    [ReactionField]
    [SerializeField] UnityEngine.Object m_plusIconReaction2;
    [ReactionField]
    [SerializeField] UnityEngine.Object m_plusIconReaction5;
    [ReactionField]
    [SerializeField] UnityEngine.Object m_plusIconReaction10;

    [SerializeField] GameObject[] m_minusIcons = new GameObject[NumIconLevels];
    [ReactionField]
    [SerializeField] UnityEngine.Object m_minusIconReaction;
    [ReactionField]
    [SerializeField] UnityEngine.Object m_minusIconReaction2;
    [ReactionField]
    [SerializeField] UnityEngine.Object m_minusIconReaction5;
    [ReactionField]
    [SerializeField] UnityEngine.Object m_minusIconReaction10;

    [SerializeField] GameObject m_destructionIcon;
    [ReactionField]
    [SerializeField] UnityEngine.Object m_destructionReaction;

    List<GameObject> m_destructionPool = new List<GameObject>();

    List<GameObject> m_textPool = new List<GameObject>();
    /// <summary>
    /// Eight pools, one per tier and sign: the index is the tier for plus icons and NumIconLevels
    /// plus the tier for minus icons.
    /// </summary>
    List<GameObject>[] m_iconPools = new[] { 
        new List<GameObject>(),
        new List<GameObject>(),
        new List<GameObject>(),
        new List<GameObject>(),
        new List<GameObject>(),
        new List<GameObject>(),
        new List<GameObject>(),
        new List<GameObject>()
    };

    public void PlayMinusIcon(Vector2 position, float bonus) {
        // Minus tiers start at NumIconLevels so they land in the second half of m_iconPools.
        int pool = NumIconLevels;

        // The thresholds are strict and cumulative: a bonus of 1 gives tier 0, 2 gives tier 1, 3
        // to 5 give tier 2, and anything above 5 gives tier 3, so a bonus of 3 yields pool 6.
        if (bonus > 1) {
            pool++;
        }

        if (bonus > 2) {
            pool++;
        }

        if (bonus > 5) {
            pool++;
        }

        var iconObject = AcquireFromIconPool(pool);
        // With no template for this tier, no icon is shown.
        if (iconObject == null) {
            return;
        }

        iconObject.transform.position = position;
        iconObject.transform.rotation = Quaternion.identity;

        // Recovers the tier from the pool index; for pool 6, 6 % 4 = 2, which picks
        // m_minusIconReaction5.
        int level = pool % NumIconLevels;
        var reaction = m_minusIconReaction;
        if (level == 1) {
            reaction = m_minusIconReaction2;
        } else if (level == 2) {
            reaction = m_minusIconReaction5;
        } else if (level == 3) {
            reaction = m_minusIconReaction10;
        }

        // The lambda captures pool so the icon returns to the same pool it came from.
        ReactionPlayer.Play(reaction, iconObject, this, (target) => {
            ReleaseBackToIconPool(pool, iconObject);
        });
    }

    public void PlayDestructionIcon(Vector2 position) {
        var iconObject = AcquireFromDestructionPool(m_destructionIcon);
        if (iconObject == null) {
            return;
        }
        iconObject.transform.position = position;
        iconObject.transform.rotation = Quaternion.identity;

        ReactionPlayer.Play(m_destructionReaction, iconObject, this, (target) => {
            ReleaseToDestructionPool(iconObject);
        });
    }

    public void PlayPlusIcon(Vector2 position, float bonus) {
        // Uses the same tiering as PlayMinusIcon but starts from zero; for example, a bonus of 10
        // reaches pool 3 and m_plusIconReaction10.
        int pool = 0;

        if (bonus > 1) {
            pool++;
        }

        if (bonus > 2) {
            pool++;
        }

        if (bonus > 5) {
            pool++;
        }

        var iconObject = AcquireFromIconPool(pool);
        if(iconObject == null)
        {
            return;
        }

        iconObject.transform.position = position;
        iconObject.transform.rotation = Quaternion.identity;

        int level = pool % NumIconLevels;
        var reaction = m_plusIconReaction;
        if (level == 1) {
            reaction = m_plusIconReaction2;
        } else if (level == 2) {
            reaction = m_plusIconReaction5;
        } else if (level == 3) {
            reaction = m_plusIconReaction10;
        }

        ReactionPlayer.Play(reaction, iconObject, this, (target) => {
            ReleaseBackToIconPool(pool, iconObject);
         });
    }


    public void PlayPlus(string message, Vector2 position) {
        PlayWithReaction(message, position, m_plusReaction);
    }

    public void PlayMinus(string message, Vector2 position) {
        PlayWithReaction(message, position, m_minusReaction);
    }

    private void PlayWithReaction(string message, Vector2 position, UnityEngine.Object reaction) {
        var textMesh = AcquireInitializedTextMesh(message, position);
        var gameObject = textMesh.gameObject;

        ReactionPlayer.Play(reaction, gameObject, this, ReleaseBackToTextPool);
    }

    /// <summary>
    /// Takes a pooled or freshly cloned text object, sets its message and moves it to the given
    /// position.
    /// </summary>
    private TextMesh AcquireInitializedTextMesh(string message, Vector2 position) {
        var gameObject = AcquireFromTextPool();
        var textMesh = gameObject.GetComponent<TextMesh>();

        var sourceTransform = textMesh.transform;
        textMesh.text = message;

        var destinationTransform = textMesh.transform;
        destinationTransform.position = position;
        destinationTransform.rotation = sourceTransform.rotation;
        destinationTransform.localScale = sourceTransform.localScale;

        return textMesh;
    }

    private GameObject AcquireFromDestructionPool(GameObject template) {
        GameObject iconObject;

        // An empty pool clones the template; otherwise the last entry is taken, so removal is
        // cheap and the pools behave as stacks.
        if (m_destructionPool.Count == 0) {
            iconObject = Instantiate(template);  
        } else {
            int lastIndex = m_destructionPool.Count - 1;
            iconObject = m_destructionPool[lastIndex];
            m_destructionPool.RemoveAt(lastIndex);
        }

        // Activation is needed on every acquire because released objects are deactivated.
        iconObject.SetActive(true);

        return iconObject;
    }

    private void ReleaseToDestructionPool(GameObject target) {
        // Stops the reaction on the object before it is hidden and pooled.
        ReactionPlayer.Stop(target);
        target.SetActive(false);
        m_destructionPool.Add(target);
    }

    private GameObject AcquireFromIconPool(int pool) {
        GameObject iconObject;

        var amount = m_iconPools[pool].Count;
        GameObject template = null;
        // Pool indices at or above NumIconLevels read from the minus icons and lower ones from the
        // plus icons, both at pool % NumIconLevels.
        if (pool >= NumIconLevels)
        {
            template = m_minusIcons[pool % NumIconLevels];
        }
        else
        {
            template = m_plusIcons[pool % NumIconLevels];
        }
        if (null == template)
            return null;

        // The template is checked before this point, so the pool for a missing template never
        // grows.
        if (amount == 0) {
            iconObject = Instantiate(template);  
        } else {
            int lastIndex = amount - 1;
            iconObject = m_iconPools[pool][lastIndex];
            m_iconPools[pool].RemoveAt(lastIndex);
        }

        iconObject.SetActive(true);

        return iconObject;
    }

    private void ReleaseBackToIconPool(int pool, GameObject target) {
        ReactionPlayer.Stop(target);
        target.SetActive(false);
        // Returns the object to the pool the caller names, which must be the one it was taken
        // from.
        m_iconPools[pool].Add(target);
    }

    private GameObject AcquireFromTextPool() {
        GameObject textObject;

        // Uses the same stack-style reuse as the icon pools and clones m_textToClone when the pool
        // is empty.
        int amount = m_textPool.Count;
        if (amount == 0) {
            textObject = Instantiate(m_textToClone);  
        } else {
            int lastIndex = amount - 1; 
            textObject = m_textPool[lastIndex];
            m_textPool.RemoveAt(lastIndex);
        }

        textObject.SetActive(true);

        return textObject;
    }

    private void ReleaseBackToTextPool(GameObject target) {
        ReactionPlayer.Stop(target);
        target.SetActive(false);
        m_textPool.Add(target);    
    }
}
