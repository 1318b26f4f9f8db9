namespace Advertisment.Mediation
{
    public interface IRewardZone : IAdsZone
    {
        /// <summary>The tag comes back with the reward.</summary>
        void Show(string tag);
    }
}
