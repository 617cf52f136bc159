/*
 * A UI slot for one power item. It shows the stored inventory count for itemId in a Text found
 * under its parent, greys out and disables itself when the count is zero, and gives a square hit
 * area around its position.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlienPowerSlot : MonoBehaviour {
	[SerializeField]
	private Transform m_power;
	[SerializeField]
	private float m_maxWidth = 2f;

	public string itemId = string.Empty;
	public bool isPurchasable = true;

	public Transform power { get { return m_power; } }

	private int m_itemCount;
	public int itemCount {
		get { return m_itemCount; }
		set { 
			m_itemCount = value;
			// The Text is looked up again on every set rather than cached, so this setter does not
			// depend on Start having run.
			m_text = transform.parent.gameObject.FindComponentInChildren<Text>();

			m_text.gameObject.SetActive(true);
			m_text.text = itemCount.ToString();

			if(itemCount == 0) {
				enabled = false;
				GetComponent<Image>().color = Color.gray;  
			} else {
				enabled = true;
				GetComponent<Image>().color = Color.white;  
			}
		}
	}

	public Rect bounds {
		get {
			// A square 1.5 times m_maxWidth on a side, centred on the transform; with the default
			// width of 2 it is 3 units wide, running from x-1.5 to x+1.5.
			Rect bounds = new Rect(
				transform.position.x - 1.5f * m_maxWidth / 2f,
				transform.position.y - 1.5f * m_maxWidth / 2f,
				m_maxWidth * 1.5f,
				m_maxWidth * 1.5f
			);

			return bounds;
		}
	}

	private Text m_text;
	private Animator[] m_animators;
	
	private void Start() {
		m_animators = GetComponentsInChildren<Animator>();
		RefreshInventory();
	}

	public void RefreshInventory() {
		// An empty itemId means the slot has no stored item, so its count is left untouched.
		if(itemId != string.Empty) {
			itemCount = StoreData.InventoryCount(itemId);
		}
	}

	public void SetTrigger(string trigger) {
		foreach(Animator anim in m_animators) {
			anim.SetTrigger(trigger);
		}
	}

	public void PowerReturned() {
		// This changes only the shown count and the enabled state; the setter writes nothing to
		// StoreData.
		++itemCount;
	}

	public void PowerConsumed() {
		if(string.Empty != itemId) { // certain blocks have no associated attack power 
			StoreData.DecrementInventory(itemId,1,false); //don't save yet. save all at end of level. 
		}
	}
}
