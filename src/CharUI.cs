/*
 * Shows a character's name and health bar. Player UI takes the local player name and follows
 * renames through a listener that is added in Start and removed in OnDestroy, while other UI reads
 * a name from Multiplayer.Users once.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharUI : MonoBehaviour
{
    public bool player = false;
    public Text charName;
    public Image barHP;
    void Start()
    {
        if (player)
        {
            charName.text = AppInfo.Instance.PlayerName;
            AppInfo.Instance.onChangeName.AddListener(OnChangePlayer);
        }
        else
        {
            charName.text = Multiplayer.Users.Instance.GetPlayer();
        }
    }
    void OnDestroy()
    {
        if (player)
        {
            AppInfo.Instance.onChangeName.RemoveListener(OnChangePlayer);
        }
    }
    void OnChangePlayer(string newName)
    {
        charName.text = AppInfo.Instance.PlayerName;
    }
    float lastHP;
    public void UpdateHP(float curHP, float maxHP)
    {
        float fillAmount = curHP / maxHP;
        // The bar is redrawn only when the fill moves by at least 0.01; e.g. 45 of 100 gives 0.45,
        // and a later 45.5 (0.455) is skipped.
        if (Mathf.Abs(lastHP - fillAmount) >= 0.01f)
        {
            lastHP = fillAmount;
            barHP.fillAmount = fillAmount;
        }
    }
}
