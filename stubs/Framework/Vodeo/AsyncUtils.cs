// Stand-in for AsyncUtils under the framework's older Vodeo namespace (framework not available here); the game imports
// it with `using static Vodeo.AsyncUtils;`. It hands on to Galnefen.AsyncUtils.
using System;
using System.Threading.Tasks;

namespace Vodeo
{
    public static class AsyncUtils
    {
        public static void FireAndForget(Func<Task> action)
        {
            Galnefen.AsyncUtils.FireAndForget(action);
        }
    }
}
