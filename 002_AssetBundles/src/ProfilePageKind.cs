/// <summary>
/// Six profile page kinds; MyProfile is 0 and therefore the default.
/// </summary>
public enum ProfilePageKind
{
    MyProfile,
    RandomProfile,
    HallOfFamePage,
    HallOfFameProfile,
    FriendsPage,
    FriendProfile
}
