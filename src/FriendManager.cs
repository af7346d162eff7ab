using UnityEngine;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;

/// <summary>
/// A friend's card: the name in t, the photo on the RawImage.
/// </summary>
public class FriendManager : MonoBehaviour
{
	public Text t;
	public RawImage photo;
	public VKUser friend;

	public void setUpImage(Texture2D texture)
	{
		photo.texture = texture;
	}
}
