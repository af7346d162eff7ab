/*
 * Shows at most one child of this object as the chosen item, with -1 meaning none, and mirrors
 * that index onto the children of each synhronizeStateObjects entry. In random mode Awake picks an
 * index once per group name per scene and keeps it in the static listData, so every loader with
 * the same nameItemGroup in that scene shows the same child. Otherwise LoadItem reads the index
 * from PlayerPrefs. ChangeItem, NextItem and PreviousItem write the new index to PlayerPrefs and
 * reload it, and onChangeItem reports each loaded index.
 */
using System.Collections.Generic;
using UnityEngine;
public class ItemLoader : MonoBehaviour
{
    public bool isRandomLoad = false;
    public string nameItemGroup;
    public bool haveFirstItem = false;
    public bool needSomeItem;
    public bool resetLocalPosition;
    private GameObject m_currentItem;
    [System.Serializable]
    public class OnChangeItem : UnityEngine.Events.UnityEvent<int> { }
    public OnChangeItem onChangeItem;
    public GameObject[] synhronizeStateObjects;
    public class GroupeData
    {
        public int shareIndex = -2;
        public string nameItemGroup;
        public GroupeData(int shareIndex, string nameItemGroup)
        {
            this.shareIndex = shareIndex;
            this.nameItemGroup = nameItemGroup;
        }
    }
    /// <summary>
    /// Static, so picks outlive single loaders; OnLevelWasLoaded swaps in a new list when the build
    /// index changes.
    /// </summary>
    static List<GroupeData> listData = new List<GroupeData>();
    static int lastLevel = -1;
    bool HaveGroupe()
    {
        foreach (var item in listData)
            if (item.nameItemGroup == nameItemGroup)
                return true;
        return false;
    }
    void AddGroupe(int newIndex)
    {
        listData.Add(new GroupeData(newIndex, nameItemGroup));
    }
    int GetIndexMyGroupe()
    {
        foreach (var item in listData)
            if (item.nameItemGroup == nameItemGroup)
                return item.shareIndex;
        Debug.LogError("Not find index");
        // Awake treats this the same as a stored -1 and leaves every child hidden.
        return -1;
    }
    public GameObject GetCurretnItem()
    {
        return m_currentItem;
    }
    void Awake()
    {
        // Awake runs before OnLevelWasLoaded, so a new level's stale picks are cleared here first.
        OnLevelWasLoaded(gameObject.scene.buildIndex);
        // Everything is hidden first so that only the chosen index ends up active.
        DeactiveAll();
        if (isRandomLoad)
        {
            if (HaveGroupe())
            {
                var index = GetIndexMyGroupe();
                if (index != -1)
                {
                    m_currentItem = transform.GetChild(index).gameObject;
                    m_currentItem.SetActive(true);
                }
            }
            else
            {
                // The integer overload excludes the upper bound, so with 4 children this yields -1
                // to 3, where -1 leaves the group empty.
                var newIndex = Random.Range(-1, transform.childCount);
                AddGroupe(newIndex);
                if (newIndex != -1)
                {
                    m_currentItem = transform.GetChild(newIndex).gameObject;
                    m_currentItem.SetActive(true);
                }
            }
        }
        else
        {
            LoadItem();
        }
    }
    void OnLevelWasLoaded(int lvl)
    {
        if (lastLevel != lvl)
        {
            lastLevel = lvl;
            listData = new List<GroupeData>();
        }
    }
    void LoadItem()
    {
        if (m_currentItem != null)
        {
            m_currentItem.SetActive(false);
        }
        // A first run seeds the key: 0 shows the first child when haveFirstItem is set, and -1
        // shows nothing.
        if (!PlayerPrefs.HasKey(nameItemGroup))
        {
            if (haveFirstItem)
            {
                PlayerPrefs.SetInt(nameItemGroup, 0);
            }
            else
            {
                PlayerPrefs.SetInt(nameItemGroup, -1);
            }
            PlayerPrefs.Save();
        }
        int indexG = PlayerPrefs.GetInt(nameItemGroup);
        // indexG must be below the child count here, because GetChild throws on an index out of
        // range.
        if (indexG >= 0)
        {
            m_currentItem = transform.GetChild(indexG).gameObject;
            m_currentItem.SetActive(true);
            if (resetLocalPosition)
            {
                m_currentItem.transform.localPosition = Vector3.zero;
            }
            foreach (var item in synhronizeStateObjects)
            {
                for (int i = 0; i < item.transform.childCount; i++)
                {
                    // Each synchronized object shows only its child at the same index, so a
                    // parallel set of objects follows the selection.
                    item.transform.GetChild(i).gameObject.SetActive(i == indexG);
                }
            }
        }
        else
        {
            m_currentItem = null;
            foreach (var item in synhronizeStateObjects)
            {
                for (int i = 0; i < item.transform.childCount; i++)
                {
                    item.transform.GetChild(i).gameObject.SetActive(false);
                }
            }

        }
        // This also fires with -1 when nothing is shown.
        onChangeItem.Invoke(indexG);
    }
    public void ChangeItem(int newID)
    {
        // An inactive loader ignores the request, so nothing is saved.
        if (!gameObject.activeInHierarchy)
            return;
        PlayerPrefs.SetInt(nameItemGroup, newID);
        PlayerPrefs.Save();
        LoadItem();
    }
    public void NextItem()
    {
        if (!gameObject.activeInHierarchy)
            return;
        if (m_currentItem == null)
        {
            ChangeItem(0);
        }
        else
        {
            int indexCurrentItem = m_currentItem.transform.GetSiblingIndex();
            int countItems = transform.childCount;
            // Past the last child the index wraps to 0 when needSomeItem is set and otherwise goes
            // to -1; e.g. with 3 children, index 2 goes to -1, and the next call, seeing no item,
            // picks 0.
            if (indexCurrentItem == countItems - 1)
            {
                ChangeItem(needSomeItem ? 0 : -1);

            }
            else
            {
                ChangeItem(indexCurrentItem + 1);
            }
        }
    }
    public void PreviousItem()
    {
        if (!gameObject.activeInHierarchy)
            return;
        // With no item shown, stepping back lands on the last child.
        if (m_currentItem == null)
        {
            ChangeItem(transform.childCount - 1);
        }
        else
        {
            if (m_currentItem.transform.GetSiblingIndex() == 0)
            {
                ChangeItem(needSomeItem ? transform.childCount - 1 : -1);
            }
            else
            {
                ChangeItem(m_currentItem.transform.GetSiblingIndex() - 1);
            }
        }

    }
    void DeactiveAll()
    {
        int myCount = transform.childCount;
        for (int i = 0; i < myCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        foreach (var item in synhronizeStateObjects)
        {
            int rCount = item.transform.childCount;
            for (int i = 0; i < rCount; i++)
            {
                item.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
