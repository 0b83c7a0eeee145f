/*
 * Lazily creates one instance per closed type T using double-checked locking. The volatile field
 * lets the unlocked first check see a fully published instance.
 */
using System;
using System.Diagnostics;

namespace Obrovio.Common {
[DebuggerStepThrough()]
    public class Singleton<T> where T : class, new() {
        private static readonly object syncRoot = new object();
        private static volatile T instance;

        /// <summary>
        /// Blocks any construction once Instance is set. A T built before Instance is first read is
        /// not stored.
        /// </summary>
        protected Singleton() {
            if (instance != null)
                throw new Exception(string.Format("Instance of type {0} already exists!", typeof(T).FullName));
        }

        public static T Instance {
            get {
                if (instance == null) {
                    lock (syncRoot) {
                        if (instance == null) {
                            try {
                                instance = new T();
                            } catch (Exception ex) {
                                // Wraps any constructor failure with the type name. Because
                                // instance stays null, the next read tries again.
                                throw new Exception(string.Format("Error initializing singleton instance of type {0}.", typeof(T).FullName), ex);
                            }
                        }
                    }
                }

                return instance;
            }
        }
    }
}
