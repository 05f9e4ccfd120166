using System.Linq;
using UnityEngine;

public class ServiceLocator
{
    public static ServiceLocator Instance { get; } = new ServiceLocator();

    // A service is any live component that implements it.
    public T GetService<T>() where T : class
    {
        return Object.FindObjectsOfType<MonoBehaviour>().OfType<T>().FirstOrDefault();
    }
}
