/*
 * Registers the scene's weld effect instance as the single GarageWeldEffect binding, so Zenject
 * can inject it into other objects.
 */
using UnityEngine;
using Zenject;

public class GarageInstaller : MonoInstaller
{
    [SerializeField] private GarageWeldEffect _garageWeldEffect;

    public override void InstallBindings()
    {
        Container.Bind<GarageWeldEffect>().FromInstance(_garageWeldEffect).AsSingle();
    }
}
