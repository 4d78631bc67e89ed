using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a battle model: knows the fighter (RoundPlayer) it shows and fires the events of the
/// guard skill it plays. Events are set right before the skill's take starts and each fires once,
/// its time after being set, as a message to the model's object.
/// </summary>
public class GuardEventReceiver : MonoBehaviour
{
    private class PendingEvent
    {
        public float fireTime;
        public GuardEventData data;
    }

    public RoundPlayer Player;

    private readonly List<PendingEvent> _pending = new List<PendingEvent>();

    public void SetEventData(GuardEventData data)
    {
        if (data == null || string.IsNullOrEmpty(data.functionName))
            return;
        _pending.Add(new PendingEvent { fireTime = Time.time + data.time, data = data });
    }

    private void Update()
    {
        for (int i = 0; i < _pending.Count; )
        {
            if (_pending[i].fireTime > Time.time)
            {
                i++;
                continue;
            }
            GuardEventData data = _pending[i].data;
            _pending.RemoveAt(i);
            if (string.IsNullOrEmpty(data.stringParameter))
                gameObject.SendMessage(data.functionName, data.intParameter, SendMessageOptions.DontRequireReceiver);
            else
                gameObject.SendMessage(data.functionName, data.stringParameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}
