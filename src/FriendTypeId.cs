/// <summary>
/// How a friend can be chosen: Free at once, Ads after an ad, Subscribe only with the full
/// version. Passive is the fallback for an unknown value in the FriendsData config, which holds
/// these names as strings.
/// </summary>
public enum FriendTypeId
{
    Passive,
    Free,
    Ads,
    Subscribe
}
