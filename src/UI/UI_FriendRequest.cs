using UnityEngine;

/// <summary>
/// The "Add friend?" panel.
/// </summary>
public class UI_FriendRequest : MonoBehaviour
{
    public void Clear()
    {
        gameObject.SetActive(false);
    }
}
