/*
 * Lets the player step through the items in a group. Each image in itemImages pairs with the
 * prefab at the same index in itemObject, and the chosen index is saved in PlayerPrefs under
 * nameItemGroup. Only the chosen image is shown, and its prefab is spawned at pointForObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SorterItems : MonoBehaviour
{
	public string nameItemGroup;
	public Image[] itemImages;
	public GameObject[] itemObject;
	public Transform pointForObject;
	
	public int currentImage;
	GameObject currentItem;

	// Use this for initialization
	void Start()
	{
		currentImage = PlayerPrefs.GetInt(nameItemGroup);
	
		// A missing key reads as 0, and negative values are also set to 0.
		if (currentImage <= 0)
			currentImage = 0;
		
		for (int i = 0; i < itemImages.Length; i++)
			Sorting(i);
	}
	
	void Update()
	{
	}
	public void NextItem()
	{
		currentImage++;
		// The index wraps around; e.g. with 3 images, index 2 steps to 0.
		if (currentImage >= itemImages.Length)
		{
			currentImage = 0;
		}
		PlayerPrefs.SetInt(nameItemGroup, currentImage);
		
		for (int i = 0; i < itemImages.Length; i++)
			Sorting(i);
	}
	public void PreviousItem()
	{
		currentImage--;
		if (currentImage < 0)
		{
			currentImage = itemImages.Length - 1;
		}
		PlayerPrefs.SetInt(nameItemGroup, currentImage);
		for (int i = 0; i < itemImages.Length; i++)
			Sorting(i);
	}
	void Sorting(int _counter)
	{
		if (_counter == currentImage)
		{
			itemImages[_counter].gameObject.SetActive(true);
			SpawnObject(_counter);
		}
		else
		{
			itemImages[_counter].gameObject.SetActive(false);
		}
	}
	// Create object
	void SpawnObject(int _counter)
	{
		if (currentItem != null)
		{
			Destroy(currentItem);
		}
		GameObject createGames = Instantiate(itemObject[_counter], pointForObject.position, pointForObject.rotation);
		createGames.transform.SetParent(pointForObject);
		currentItem = createGames;
	}
	
}
