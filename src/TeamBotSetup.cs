/*
 * Activates the same random character index in every child group for the bot team. The index is
 * drawn from the first group's child count and rerolled until it differs from the player's sibling
 * index, except when both start at 0.
 */
using UnityEngine;

public class TeamBotSetup : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        int indexPlayer = MainPlayer.instance.GetMainPlayer().transform.GetSiblingIndex();
		var countCharacters = transform.GetChild(0).childCount;
		int rand = Random.Range (0, countCharacters );

		if(indexPlayer == 0 && rand == 0){
			//fail random
		}else{
			while(indexPlayer == rand ){
				rand = Random.Range (0, countCharacters);
			}
		}

        for (int i = 0, c = transform.childCount; i < c; i++)
        {
            transform.GetChild(i).GetChild(rand).gameObject.SetActive(true);
        }
    }
}
