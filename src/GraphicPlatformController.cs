/*
 * At startup, picks the tk2d "2x" platform when either screen side is at least 1600 pixels;
 * otherwise it picks "1x".
 */
using UnityEngine;
using Zenject;

public class GraphicPlatformController : IInitializable
{
    public void Initialize()
    {
        tk2dSystem.CurrentPlatform = Screen.width >= 1600 || Screen.height >= 1600 ? "2x" : "1x";
    }
}
