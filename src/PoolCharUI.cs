/*
 * Hands out pooled character UI that follows the owner's hips bone and is marked as the player's
 * when the owner has the Player tag.
 */
using UnityEngine;

public class PoolCharUI : PoolObjects
{
    const string tagPlayer = "Player";
    public static PoolCharUI instance;
    void Awake()
    {
        instance = this;
    }
    public CharUI GetCharUI(Transform trOwner)
    {
        var goCharUI = AddObject();
        // The owner needs an Animator with a humanoid avatar for the hips lookup.
        goCharUI.GetComponent<FollowTarget>().target = trOwner.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips);
        bool isPlayer = trOwner.gameObject.CompareTag(tagPlayer);
        goCharUI.GetComponentInChildren<CharUI>().player = isPlayer;
        return goCharUI.GetComponent<CharUI>();
    }
    public void RemoveCharUI(CharUI charUI)
    {
        RemoveObject(charUI.gameObject);
    }
}
