/*
 * Button hook that opens the social friend invite, passing null.
 */
using UnityEngine;

public class FBInviteButton : MonoBehaviour
{
    public void InviteFriends()
    {
        SocialManager.Instance.InviteFriends(null);
    }
}
