/*
 * Recycles instances of goPrefab. AddObject reactivates the first inactive object in its list or,
 * if there is none, instantiates a new one parented under the pool; RemoveObject only deactivates.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolObjects : MonoBehaviour
{
    public GameObject goPrefab;
    List<GameObject> listGOs = new List<GameObject>();
    public virtual GameObject AddObject()
    {
        var goIn = GetObject(false);
        if (goIn != null)
        {
            goIn.SetActive(true);
            return goIn;
        }
        GameObject createGames = Instantiate(goPrefab);
        listGOs.Add(createGames);
        createGames.SetActive(true);
        createGames.transform.SetParent(transform);
        return createGames;
    }
    public virtual void RemoveObject(GameObject go)
    {
        // Removed objects stay in the list, inactive, for the next AddObject to reuse.
        go.SetActive(false);
    }
    GameObject GetObject(bool stateVisible)
    {
        foreach (var item in listGOs)
        {
            // This matches on activeSelf, so an object counts as free only when it was itself
            // deactivated.
            if (item.activeSelf == stateVisible)
            {
                return item;
            }
        }
        return null;
    }
}
