using System.Collections.Generic;

namespace BeastBreaker
{
    // The objects handed to a scene, looked up by type.
    public class SceneData
    {
        private readonly List<object> items = new List<object>();

        public SceneData(params object[] data)
        {
            foreach (object item in data)
            {
                AddData(item);
            }
        }

        // Null when no object of the type was added.
        public T GetData<T>() where T : class
        {
            foreach (object item in items)
            {
                if (item is T found)
                {
                    return found;
                }
            }
            return null;
        }

        // Replaces an earlier object of the same type.
        public void AddData(object item)
        {
            if (item == null)
            {
                return;
            }
            items.RemoveAll(x => x.GetType() == item.GetType());
            items.Add(item);
        }
    }
}
