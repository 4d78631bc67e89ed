// Stand-in for the real-time messaging SDK (namespace Rtm.Rpc): hands the service's answers and
// pushed messages to the game in the engine's next frame, on its main loop.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Rtm.Rpc
{
    public class RtmMainLoop : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> answers = new ConcurrentQueue<Action>();
        static RtmMainLoop host;

        internal static void Post(Action answer)
        {
            answers.Enqueue(answer);
            if (host == null)
            {
                GameObject go = new GameObject("RtmClient");
                DontDestroyOnLoad(go);
                host = go.AddComponent<RtmMainLoop>();
            }
        }

        void Update()
        {
            int count = answers.Count;
            Action answer;
            while (count-- > 0 && answers.TryDequeue(out answer))
            {
                answer();
            }
        }
    }
}
