/*
 * Gives each derived data-access class T a static Instance property that delegates to
 * Singleton<T>.Instance; T must be a class with a public parameterless constructor.
 */
namespace Obrovio.Common.DAL
{
    public abstract class UniformDatabaseAccess<T> : DatabaseAccess where T : class, new()
    {
        public static T Instance
        {
            get
            {
                return Singleton<T>.Instance;
            }
        }

        protected UniformDatabaseAccess()
            : base()
        {
        }

        private class SingletonOfT : Singleton<T>
        {
        }
    }

}
