// Stand-in for the FunPlus platform SDK (namespace Funplus.Internal): the object through which
// the SDK's native side answers the game. Answers are queued and handed over in the engine's next
// frame, on its main loop, as Unity delivers a native plugin's messages.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Funplus.Internal
{
    public class FunplusMainLoop : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> answers = new ConcurrentQueue<Action>();
        static FunplusMainLoop host;

        internal static void Post(Action answer)
        {
            answers.Enqueue(answer);
            if (host == null)
            {
                GameObject go = new GameObject("FunplusSdk");
                DontDestroyOnLoad(go);
                host = go.AddComponent<FunplusMainLoop>();
            }
        }

        void Update()
        {
            // Only what was queued before this frame; answers queued by these run next frame.
            int count = answers.Count;
            Action answer;
            while (count-- > 0 && answers.TryDequeue(out answer))
            {
                answer();
            }
        }
    }
}
