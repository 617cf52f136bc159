/*
 * Drives one power tube: Open and Close pause and resume the game, and SelectPower loads a slot
 * and powerup into the tube. PickPowerUnder spawns an inert copy of the slot's power prefab when
 * the pointer is inside the selected-power image. PowerUsed or PowerReturned then reports the
 * outcome to the Fizzie menu, and DoneCounting destroys any copy that was never collected. The
 * usedUp flag links these steps: it blocks picking until SelectPower has run and blocks it again
 * once stock runs out. The selected slot, the powerup and the spawned object are all held between
 * these calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlienPowerTubeController : MonoBehaviour {

    [SerializeField]
    private int m_index;
    [SerializeField]
    private Image m_selectedPowerImage;
    [SerializeField]
    private Button m_openButton;
    [SerializeField]
    private Button m_closeButton;

    public AlienPowerTubeSlot m_selectedPower;
    public Image FizzieMenuImage;

    private bool m_open;
    public FizzieSelectMenu FizzieMenu;
    public GameObject OpenButton;
    private FizziePowerup _Powerup;
    private bool _IsDone;
    private bool _PowerUpGrabbed;
    private GameObject _SelectedFizzie;
    /// <summary>
    /// Starts true, so PickPowerUnder returns nothing until SelectPower clears it; PowerUsed sets
    /// it again when stock is gone or a tutorial is active.
    /// </summary>
    private bool usedUp = true;
    
    public AlienPowerTubeSlot selectedPower {
        get {
            return m_selectedPower;
        }
    }

    public bool isOpen {
        get {
            return m_open;
        }
    }

	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Disabling the component makes Open and Close return early, because both check enabled first.
    /// </summary>
    public void Freeze(bool frozen) {

        this.enabled = !frozen;
    }

    /// <summary>
    /// The m_open guard makes repeated calls pause the game only once.
    /// </summary>
    public void Open() {
        if(!this.enabled){ return; }

        if(m_open){ return; }
        
        m_open = true;

        SingletonBehaviour<GamePause>.instance.Pause();

    }
    public void OnCountdownEnd(){
        GetComponent<Animator>().Play("Leave");
    }


    /// <summary>
    /// This mirrors Open: it unpauses only if the tube was open, then plays the "Close" animation
    /// state.
    /// </summary>
    public void Close() {
        if(!this.enabled){ return; }
        if(!m_open){ return; }
        m_open = false;

        SingletonBehaviour<GamePause>.instance.Unpause();

        GetComponent<Animator>().Play("Close");
    }
    public void OpenFizzieMenu(){
        FizzieMenu.OpenMenu();
    }

    public void ForceOpen() {
    }

    public void ForceClose() {
    }

    /// <summary>
    /// The slot sprite is copied and the image made opaque white. The powerup is kept for
    /// PowerUsed, which uses it as an index into Powerups.All.
    /// </summary>
    public void SelectPower(AlienPowerTubeSlot slot, FizziePowerup PowerupToAddToSlot) {
        usedUp = false;
        m_selectedPowerImage.sprite = slot.GetComponent<Image>().sprite;
        m_selectedPower = slot;
        
        m_selectedPowerImage.color = Color.white;
        
        _Powerup = PowerupToAddToSlot;
    }

    /// <summary>
    /// A shared buffer that every InsideRect call refills, so no new array is allocated per test.
    /// </summary>
    private Vector3 [] corners = new Vector3[4];
    /// <summary>
    /// Builds a box from the minimum and maximum of the four world corners and tests p on all three
    /// axes with inclusive bounds. If all corners share one z, p must lie at exactly that z.
    /// </summary>
    private bool InsideRect(RectTransform r, Vector3 p) {
        
        r.GetWorldCorners(corners);
        var min = corners[0];
        var max = corners[0];

        for (int i = 1; i < corners.Length; ++i) {
            min = Vector3.Min(min, corners[i]);
            max = Vector3.Max(max, corners[i]);
        }

        var inside = (p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y	&& p.z >= min.z && p.z <= max.z);


        return inside;
    }

    //Works with UI
    public Transform PickPowerUnder(Vector3 point, Vector3 worldPosition, Transform newParent) {
        // Returns null while usedUp is set. Otherwise it records a grab even when the point misses
        // and nothing is spawned.
        if (usedUp){
            return null;
        }

        _PowerUpGrabbed = true;

        // A copy is spawned only if a slot is selected, its count is positive and the point lies
        // inside the selected-power image.
        if (m_selectedPower != null && m_selectedPower.itemCount > 0 && InsideRect(m_selectedPowerImage.GetComponent<RectTransform>(), point)) {
            var powerObject = Instantiate(m_selectedPower.power, worldPosition, newParent.rotation) as Transform;
            
            // Passing false keeps the local values, so the spawn position is reapplied relative to
            // newParent; the copy is then shifted by (-1, 0.5, 0) in its own space.
            powerObject.SetParent(newParent, false);
            powerObject.transform.Translate(-1,0.5f,0);
            // The power's controller and collider are turned off and its collect time zeroed, and
            // the power is handed this tube.
            powerObject.GetComponent<AlienPowerController>().enabled = false;
            powerObject.GetComponent<AlienPowerController>().minCollectTime = 0;
            powerObject.GetComponent<AlienPowerController>().tubeController = this;
            powerObject.GetComponent<Collider2D>().enabled = false;

            _SelectedFizzie = powerObject.gameObject;

            // Alpha 0 hides the selected-power image while the copy is out.
            m_selectedPowerImage.color = new Color(255,255,255,0);
            FizzieMenu.SelectedFizzieInDock.SetActive(false);

            return powerObject;
        }
        return null;
    }

    public void PowerUsed(){
    _PowerUpGrabbed = false;
    // _Powerup is read as one-based: a value of 1 maps to Powerups.All[0].
    string selectedFizzie = Powerups.All[(int)_Powerup -1];
    
            FizzieMenu.UseFizzie(_Powerup, m_index);
        
        OpenButton.GetComponent<Image>().raycastTarget = true;
        // Stock for the slot's item id drops by one before achievements and the RefreshInventory
        // broadcast. That broadcast resets the count on child tube slots.
        StoreData.DecrementInventory(m_selectedPower.itemId, 1);
        Achievements.AlienUsed(m_selectedPower.itemId);
    
        BroadcastMessage("RefreshInventory", SendMessageOptions.DontRequireReceiver);
    // The dock indicator returns only while stock remains and no tutorial runs; otherwise usedUp
    // blocks further picks.
    if(StoreData.InventoryCount(selectedFizzie) > 0 && FizzieMenu.TutorialActive == false){
        FizzieMenu.SelectedFizzieInDock.SetActive(true);
    }else{ usedUp = true; }

    }

    public void PowerReturned(){
    _PowerUpGrabbed = false;
    FizzieMenu.ReturnFizzieBack();
    }

    public void DoneCounting(){
        // Only a spawned copy whose controller reports it uncollected is destroyed; a null
        // reference is skipped.
        if (_SelectedFizzie != null && _SelectedFizzie.GetComponent<AlienPowerController>().isCollected == false){
        Destroy(_SelectedFizzie);
        }
    }
    
    public void OnCountdownStart() {
    GetComponent<Animator>().Play("Leave");
    }
}
