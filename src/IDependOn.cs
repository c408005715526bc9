using UnityEngine;
/// <summary>
/// Specify explicit dependencis for given object
/// </summary>
/// <typeparam name="T">Dependencies injector</typeparam>
public interface IDependOn<T>
{
    void InjectDependecties(T dependencies);
}
