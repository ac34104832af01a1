/*
 * The build settings: registers the scenes in their build order (scene 0 starts) and the prefabs and
 * atlases the scripts load by name.
 */
using UnityEngine;

public static class SceneRegistry
{
    public static void RegisterAll()
    {
        Registry.RegisterScene("Init", InitScene.Build);
        Registry.RegisterScene("Loading", LoadingScene.Build);
        Registry.RegisterScene("YSDT", YSDTScene.Build);
        Prefabs.Register();
    }
}
