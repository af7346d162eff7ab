/*
 * Chooses one material from an array for the first SkinnedMeshRenderer under this object and shows
 * the matching preview image, storing the choice in PlayerPrefs under nameItemGroup. Awake
 * restores the saved index, but AI bots pick a random index held in a static field, so every bot
 * in the scene shares it until one is destroyed. NextItem and PreviousItem step the index with
 * wraparound, save it and rerun Sorting.
 */
using UnityEngine;
using UnityEngine.UI;
public class ColorChange : MonoBehaviour
{
    public string nameItemGroup;
    public Material[] myMaterial;
    public Image[] itemImages;
    public bool AIBotLoading;
    public int currentColor;
    /// <summary>
    /// -1 means no bot has picked yet, and OnDestroy puts it back to -1.
    /// </summary>
    public static int shareIndexColor = -1;
    void Awake()
    {
        if (itemImages.Length <= 0)
            return;

        // With a single image there is nothing to cycle, so that image is shown and no saved index
        // or material is applied.
        if (itemImages.Length == 1)
        {
            if (itemImages[0])
                itemImages[0].gameObject.SetActive(true);
            return;
        }
        currentColor = PlayerPrefs.GetInt(nameItemGroup);
        if (currentColor < 0)
            currentColor = 0;
        if (AIBotLoading && myMaterial.Length > 1)
        {
            var tmpColor = currentColor;
            if (shareIndexColor == -1)
            {
                // The pick is rerolled until it differs from the saved index, so a bot does not
                // wear the player's color; the Length > 1 check leaves another value to land on.
                int rIndex = Random.Range(0, myMaterial.Length);
                while (rIndex == tmpColor)
                {
                    rIndex = Random.Range(0, myMaterial.Length);
                }
                currentColor = shareIndexColor = rIndex;
            }
            else
            {
                currentColor = shareIndexColor;
            }
        }
        for (int i = 0; i < myMaterial.Length; i++)
            Sorting(i, currentColor);
    }
    void OnDestroy()
    {
        shareIndexColor = -1;
    }
    public void NextItem()
    {
        if (!gameObject.activeSelf)
            return;
        currentColor++;
        if (currentColor >= itemImages.Length)
        {
            currentColor = 0;
        }
        PlayerPrefs.SetInt(nameItemGroup, currentColor);
        for (int i = 0; i < myMaterial.Length; i++)
            Sorting(i, currentColor);
    }
    public void PreviousItem()
    {
        if (!gameObject.activeSelf)
            return;
        currentColor--;
        if (currentColor < 0)
        {
            currentColor = itemImages.Length - 1;
        }
        PlayerPrefs.SetInt(nameItemGroup, currentColor);
        for (int i = 0; i < itemImages.Length; i++)
            Sorting(i, currentColor);
    }
    public void Sorting(int counter, int curColor)
    {
        if (counter == curColor)
        {
            if (itemImages[counter] != null)
            {
                itemImages[counter].gameObject.SetActive(true);
            }
            ChangeMaterial(counter);
        }
        else
        {
            if (itemImages[counter] != null)
                itemImages[counter].gameObject.SetActive(false);
        }
    }

    public void ChangeMaterial(int counter)
    {
        gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material = myMaterial[counter];
    }
}
