/*
 * At start, turns on debug logging and requests the show list for the Total sort, with an empty
 * handler subscribed to the update event.
 */
using UnityEngine;

public class DressShowTest : MonoBehaviour {

    void Start()
    {
        Debuger.EnableLog = true;

        DressShowManager.GetInstance().ShowListUpdate.AddListener(OnShowListUpdate);
        DressShowManager.GetInstance().RequestShowList(DressShowData.Sort.Total);
    }

    private void OnShowListUpdate(int sort)
    {
    }
}
