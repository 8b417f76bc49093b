/*
 * Polls the main player's level every 0.1 s, starting 0.1 s after Start, and writes it into a
 * child label; the player info is captured once in Start.
 */
using static Player;
using TMPro;
using UnityEngine;

public class PowerLevelCounter : MonoBehaviour
{
    private TextMeshProUGUI _text2;
    private PlayerInfo _playerInfo;

    private void Start()
    {
        _text2 = transform.Find("Text2/Text").GetComponent<TextMeshProUGUI>();
        _playerInfo = DataPersistent.Instance.getMainPlayer().getPlayerInfo();
        InvokeRepeating("updateData", 0.1f, 0.1f);
    }

    private void updateData()
    {
        _text2.text = _playerInfo.getPlayerLevel() + "";
    }

    private void OnDestroy()
    {
        // During reload or quit, the repeat is left running.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }

        CancelInvoke("updateData");
    }
}
