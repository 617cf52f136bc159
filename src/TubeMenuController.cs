/*
 * Handles tube menu actions on TubeController objects. It opens the fill, growth and unlock
 * dialogs by activating them and sending the tube to their SetTubeContoller receiver. It also
 * resets the tube states stored in PlayerPrefs and counts global speed-ups under "__speedups",
 * which it shows in m_speedCounterText.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Linq;

public class TubeMenuController : MonoBehaviour
{
	[SerializeField]
	private GameObject m_fillTubeDialog;

	[SerializeField]
	private GameObject m_growthDialog;

    [SerializeField]
    private UnlockTubeController m_unlockDialog;

    [SerializeField]
    private UnlockTubeController m_unlockDialogCoins;

    [SerializeField]
    private Text m_speedCounterText;

	//---------------------------------------------------------------------------

	void Start()
	{
        UpdateSpeedCounter();
    }

    public void ShowGrowthDialog(TubeController tube)
	{
		m_growthDialog.SetActive(true);
		m_growthDialog.SendMessage("SetTubeContoller", tube);
	}

	public void ShowTubeDialog(TubeController tube)
	{
		m_fillTubeDialog.SetActive(true);
		m_fillTubeDialog.SendMessage("SetTubeContoller", tube);
    }

	public void ShowUnlockDialog(TubeController tube)
    {
        var target = m_unlockDialog;

        // Tubes with index 0 to 3 use the coin unlock dialog.
        if (tube.tubeIndex < 4)
            target = m_unlockDialogCoins;

        target.gameObject.SetActive(true);

        // Counts unlocked tubes to build the item ids. With 3 unlocked, they are "unlock_tube3"
        // and "coins_unlock_tube3".
        var numUnlocked = FindObjectsOfType<TubeController>().Sum((TubeController tc) => {
            return tc.IsLocked ? 0 : 1;
            });


        if (target.unlockGems != null)
            target.unlockGems.itemId = "unlock_tube" + numUnlocked;

        if (target.unlockCoins != null)
            target.unlockCoins.itemId = "coins_unlock_tube" + numUnlocked;

		target.SendMessage("SetTubeContoller", tube);

	}

    public void ResetTubes()
    {
        // Tube 0 becomes grown and tubes 1 to 15 become locked. The scene then reloads so every
        // controller reads the new states.
        PlayerPrefs.SetInt("tubes/0/state", (int)TubeController.State.Grown);
        for (int i = 1; i < 16; ++i)
        {
            var key = "tubes/" + i + "/state";
            PlayerPrefs.SetInt(key, (int)TubeController.State.Locked);
        }
        
        Application.LoadLevel(Application.loadedLevel);
    }
    
    public void SpeedAllTubes()
    {
		foreach(var tc in FindObjectsOfType<TubeController>())
		{
            // Speeds each tube once, then adds one to the stored counter.
            tc.SpeedGrowth(1);
		}
        PlayerPrefs.SetInt("__speedups", PlayerPrefs.GetInt("__speedups", 0) + 1);
        UpdateSpeedCounter();
    }

    private void UpdateSpeedCounter()
    {
        var val = PlayerPrefs.GetInt("__speedups", 0);

        m_speedCounterText.text = "TOTAL TIME WARP:\n" + val;
    }

    public void ResetSpeedCounter()
    {
        PlayerPrefs.SetInt("__speedups", 0);
        UpdateSpeedCounter();
    }
}
