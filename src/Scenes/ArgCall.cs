/*
 * A UI handler with an argument, as a scene or prefab file stores one (a persistent call such as
 * Close(true) on a Button). Call is added as a method group, so a clone of a prefab calls its own
 * copy, and target is remapped to the clone's component.
 */
using UnityEngine;

public class ArgCall : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    public bool arg;

    public void Call()
    {
        target.GetType().GetMethod(method, new[] { typeof(bool) }).Invoke(target, new object[] { arg });
    }

    /// <summary>Adds the call to go (the button that raises it) and returns the handler to wire.</summary>
    public static UnityEngine.Events.UnityAction Of(GameObject go, MonoBehaviour target, string method, bool arg)
    {
        ArgCall call = go.AddComponent<ArgCall>();
        call.target = target;
        call.method = method;
        call.arg = arg;
        return call.Call;
    }
}
