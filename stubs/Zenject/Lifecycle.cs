// Stand-in for Zenject's lifecycle interfaces (the real library cannot run here). Bindings whose
// contracts include them are created at the end of install; IInitializable.Initialize runs once
// after install, ITickable.Tick every engine frame, System.IDisposable.Dispose on container teardown.
namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }
}
