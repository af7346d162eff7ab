/*
 * A serializable pair that ties a texture to a VK user id.
 */
using UnityEngine;

[System.Serializable]
public class VKFriedImage
{
    public Texture2D Img;
    public long VKUserId;
}
