namespace Advertisment
{
    /// <summary>
    /// The player's answer to the personalised-ads consent question, and the age the ad networks
    /// are told. Implemented by AskForConsent and WithOutConsent.
    /// </summary>
    public interface IAskForConsent
    {
        /// <summary>True once the player has answered, or when no answer is needed.</summary>
        bool ConsentExists { get; }

        bool ConsentResult { get; }

        int UserAge { get; }

        void SetConsentResult(bool consent);
    }
}
