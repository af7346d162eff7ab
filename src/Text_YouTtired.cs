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
            // Retried every frame until the loader shows a main player with a CharStat.
            var mainPlayer = MainPlayer.instance.GetMainPlayer();
            if (mainPlayer)
            {
                m_charStat = mainPlayer.GetComponent<CharStat>();
            }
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
