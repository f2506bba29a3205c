/// <summary>
/// Callback for an interstitial that failed to load, with no other members.
/// </summary>
public interface IInterstitialController
{
    void OnFailedToLoad();
}
