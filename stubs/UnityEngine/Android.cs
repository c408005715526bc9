// Stand-in for Unity's engine: the Android Java bridge, as a device with no apps installed. Every call
// answers with a new bridge object where one is asked for, else the empty value (a list's size is 0).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        static T Answer<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default;
        public T Call<T>(string methodName, params object[] args) => Answer<T>();
        public T Get<T>(string fieldName) => Answer<T>();
        public T GetStatic<T>(string fieldName) => Answer<T>();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
