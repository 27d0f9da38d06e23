/*
 * Singleton exposing an Authenticate method whose body is empty, so calling it does nothing.
 */
using JetBrains.Annotations;
using UnityEngine;

public class GameCenterService : Singleton<GameCenterService>
{
    public void Authenticate()
    {}
}
