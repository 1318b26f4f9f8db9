/// <summary>
/// Holder for the iOS in-app review request (the native review sheet). The app ships for Android,
/// where rating goes through the store page (RateController), so it has nothing to do there.
/// </summary>
public class IOSNativeReview
{
}
