using UnityEngine;

/// <summary>
/// Shows the tired text while the main player is in ragdoll.
/// </summary>
public class Text_YouTtired : MonoBehaviour
{
    public GameObject goAnimationText;
    CharStat m_charStat;
    // Update is called once per frame
    void Update()
    {
        if (!m_charStat)
        {
            // Retried every frame until the main player has a CharStat.
            m_charStat = MainPlayer.instance.GetMainPlayer().GetComponent<CharStat>();
        }
        else
        {
            bool state = m_charStat.isRagDoll;
            // SetActive is called only when the state changes.
            if (goAnimationText.activeSelf)
            {
                if (!state)
                {
                    goAnimationText.SetActive(false);
                }
            }
            else
            {
                if (state)
                {
                    goAnimationText.SetActive(true);
                }
            }
        }
    }
}
