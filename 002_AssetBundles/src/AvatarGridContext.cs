/*
 * Click context shared by the tiles of one ContentAvatarPage grid build: it holds the profile item
 * the grid reports to and the two listeners (plain and live avatar tiles), created once per build
 * and added to every tile's button. A tap refreshes the profile header on the Avatar category.
 */
using UnityEngine.Events;

public class AvatarGridContext
{
    public ProfileItem2 profileItem2;

    public UnityAction AvatarClickListener;

    public UnityAction LiveAvatarClickListener;

    public void OnAvatarClicked()
    {
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    public void OnLiveAvatarClicked()
    {
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }
}
