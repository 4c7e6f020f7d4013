// Stand-in for UnityEngine's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable): declarations only, never reached since the platform is not Android.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            // This always throws, whereas on an Android device Unity creates the Java object.
            throw new PlatformNotSupportedException("Android Java calls need an Android device.");
        }

        public void Call(string methodName, params object[] args) => throw new PlatformNotSupportedException();

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => throw new PlatformNotSupportedException();

        public FieldType GetStatic<FieldType>(string fieldName) => throw new PlatformNotSupportedException();

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
