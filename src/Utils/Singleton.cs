/*
 * Lazily builds one shared instance of T through its parameterless constructor, using
 * double-checked locking on a volatile field so concurrent first callers construct it only once.
 */
using System;
using System.Reflection;

namespace Solrevia.ApplicationBlocks.Utils {
    public static class Singleton<T> where T : class {
        private static volatile T _instance;
        private static object _lock = new object();
        
        public static T Instance { 
            get { 
                if(_instance == null) {
                    lock(_lock){
                        if(_instance == null) {
                            ConstructorInfo constructorInfo = null;
                            try{
                                // Finds a parameterless instance constructor whether it is public
                                // or not; a public one is accepted too.
                                constructorInfo = typeof (T).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                            } catch(Exception ex){
                                throw new SingletonException(ex);
                            }
                            // An internal constructor is rejected, as is a missing one.
                            if(constructorInfo == null || constructorInfo.IsAssembly) {
                                throw new SingletonException(String.Format("A private or protected constructor is missing for '{0}'.", typeof(T).Name));
                            }
                            // If the constructor throws, the exception surfaces wrapped in a
                            // TargetInvocationException and _instance stays null, so a later call
                            // tries again.
                            _instance = (T)constructorInfo.Invoke(null);  
                        }
                    }
                }      
                return _instance; 
            } 
        }
    }

    [Serializable]
    public class SingletonException : Exception {
        // Constructors
        public SingletonException() { }

        public SingletonException(String message) : base(message) { }

        /// <summary>
        /// Passing null as the message makes the base Exception supply its default message.
        /// </summary>
        public SingletonException(Exception innerException) : base(null, innerException) { }
        
        public SingletonException(String message, Exception innerException) : base(message, innerException) { }

        protected SingletonException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

}
