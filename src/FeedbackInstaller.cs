/*
 * Binds T as one shared instance under both FeedbackController and IInitializable, so Zenject
 * initializes it. Binds A as a single instance under its interfaces and itself.
 */
using Common.ContentService;
using Zenject;

public class FeedbackInstaller<T, A> : Installer<FeedbackInstaller<T, A>>  where T : FeedbackController where A: Feedback.IFeedbackRequestChecker
{
    public override void InstallBindings()
    {
        Container.Bind(typeof(IInitializable), typeof(FeedbackController))
            .To<T>()
            .AsSingle();
        
        Container.BindInterfacesAndSelfTo<A>().AsSingle();
    }
}
