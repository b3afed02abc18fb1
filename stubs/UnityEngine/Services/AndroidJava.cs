// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java VM here, so constructing one throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw NoVm(); }

        public T Call<T>(string methodName, params object[] args) { throw NoVm(); }
        public void Call(string methodName, params object[] args) { throw NoVm(); }
        public T Get<T>(string fieldName) { throw NoVm(); }
        public T GetStatic<T>(string fieldName) { throw NoVm(); }
        public void Dispose() { }

        private static Exception NoVm() { return new Exception("No Java VM"); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
