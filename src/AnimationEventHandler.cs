using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    /// <summary>
    /// Animation clips must send this intParameter to mark the end of an action.
    /// </summary>
    public const int EndEventId = int.MaxValue;
    /// <summary>
    /// Must match the callback method's name, since animation events call it by name.
    /// </summary>
    public const string FunctionName = "AnimationEventCallback";

    public event System.Action<AnimationEvent> OnAnimationEvent;

    void AnimationEventCallback(AnimationEvent e)
    {
        // Forwards only while the object exists and the component is enabled.
        if (gameObject && enabled && OnAnimationEvent != null)
        {
            OnAnimationEvent(e);
        }
    }
}
