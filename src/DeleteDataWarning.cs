using UnityEngine;

//Wipes all saved data and restarts the game from the first scene
public class DeleteDataWarning : MonoBehaviour
{
    public void OnPressed()
    {
        // The save is reset before scene 0 loads, so the new scene starts from empty data.
        SecurePersistentData.Reset();
        Application.LoadLevel(0);
    }
}
