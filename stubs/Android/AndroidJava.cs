// Stands in for the Unity engine's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable):
// compile-only; the game calls it only when Application.platform is Android, which the stand-in never is. Calls do
// nothing and return the default value.
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
