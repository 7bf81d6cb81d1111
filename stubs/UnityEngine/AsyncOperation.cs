// Stand-in for Unity's UnityEngine.AsyncOperation: yieldable in coroutines; other stand-ins finish it through Complete.
using System;

namespace UnityEngine
{
    public partial class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> completedHandlers;
        public bool isDone { get; private set; }
        /// <summary>
        /// progress stays 0 until Complete; in Unity it rises during loading.
        /// </summary>
        public float progress { get; private set; }

        public void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            var h = completedHandlers;
            completedHandlers = null;
            h?.Invoke(this);
        }
    }
}
