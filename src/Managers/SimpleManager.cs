namespace Managers
{
    /// <summary>
    /// Base of the managers that keep no data of their own (nothing bundled, nothing saved): a
    /// lazily created, thread-safe singleton of T that UberManager wakes like any other manager.
    /// </summary>
    public abstract class SimpleManager<T> : ManagerBase where T : SimpleManager<T>, new()
    {
        private static object lockObject = new object();
        private static T instance = null;

        protected SimpleManager()
        {
        }

        public static T Instance
        {
            get
            {
                // Double-checked lock, so only one instance is built even if two threads ask at
                // once.
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new T();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
