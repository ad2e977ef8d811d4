/*
 * Gives each type argument T one shared instance, created with T's parameterless constructor on
 * first access to Instance.
 */
namespace Syriren.Common
{
    public class Singleton<T> where T: new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = typeof(T).IsValueType ? default(T) : new T();
                }
                return instance;
            }
        }
    }
}
