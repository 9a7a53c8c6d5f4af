using UnityEngine;
using Mimenia.SDK.Quests;

/// <summary>
/// Swaps two object sets whenever the boat repair event fires. Nothing changes until the event
/// first arrives.
/// </summary>
public class PortViewer : MonoBehaviour {

    /// <summary>
    /// Models / gameobjects enabled on repair
    /// </summary>
    public GameObject[] EnableOnRepair;
    /// <summary>
    /// Models / gameobjects disabled on repair
    /// </summary>
    public GameObject[] DisableOnRepair;

	/// <summary>
	/// Subscribing in Awake catches events raised before Start.
	/// </summary>
	void Awake () {
        //Subscribe to event
        CBQuestManager.OnShipRepaired += UpdateStatus;
	}

    void OnDestroy () {
        CBQuestManager.OnShipRepaired -= UpdateStatus;
    }

    /// <summary>
    /// Updates the appearance based on boat's reparation status
    /// </summary>
    /// <param name="_mng">Quest manager instance</param>
    private void UpdateStatus()
    {
        //Update based on given manager's status
        bool _status = Mimenia.SDK.Player.Current.Quests.ShipIsRepaired;

        //Enabled 
        foreach (GameObject _obj in EnableOnRepair)
        {
            //Enable / disable object
            _obj.SetActive(_status);
        }
        //Disabled
        foreach (GameObject _obj in DisableOnRepair)
        {
            //Enable / disable object
            _obj.SetActive(!_status);
        }
    }
}
