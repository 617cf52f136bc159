using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A store button that buys one of an item with in-game currency. Its button's onClick calls
/// Purchase; the button can be pressed while the currency covers the price.
/// </summary>
public class UIPurchaseItem : MonoBehaviour
{
    [SerializeField]
    private string m_itemId = string.Empty;

    [SerializeField]
    private string m_currency = Currencies.Bills;

    [SerializeField]
    private int m_price = 1;

    protected Button m_button;

    public virtual string itemId
    {
        get { return m_itemId; }
        set
        {
            m_itemId = value;
            UpdateButtonState();
        }
    }

    void Awake()
    {
        m_button = GetComponent<Button>();
    }

    void OnEnable()
    {
        UpdateButtonState();
    }

    /// <summary>
    /// With enough currency: credits the item, takes the price, Bought, then saves what the game holds.
    /// </summary>
    public void Purchase()
    {
        if (StoreData.InventoryCount(m_currency) < m_price)
        {
            return;
        }
        StoreData.IncrementInventory(itemId, 1, false);
        StoreData.DecrementInventory(m_currency, m_price, false);
        Bought();
        StoreData.SaveInventory();
        UpdateButtonState();
    }

    protected virtual void UpdateButtonState()
    {
        if (m_button != null)
        {
            m_button.interactable = StoreData.InventoryCount(m_currency) >= m_price;
        }
    }

    /// <summary>
    /// Called after a purchase has been paid for, before it is saved.
    /// </summary>
    protected virtual void Bought()
    {
    }
}
