/// <summary>
/// Asks the push system's dispatcher for the chat gateway (RTMDispatchTask) before the game
/// opens, so chat can connect to it later. Skipped while chat is switched off or the manifest
/// names no push hosts.
/// </summary>
public class ConnectRTMState : LoadBaseState
{
    private int _taskId = -1;

    public ConnectRTMState(int step) : base(step)
    {
        NeedLoad = false;
    }

    public override string Key
    {
        get { return "ConnectRTMState"; }
    }

    protected override SplashDataConfig.Phase CurrentPhase
    {
        get { return SplashDataConfig.Phase.ConnectRTM; }
    }

    protected override void Prepare()
    {
        base.Prepare();
        var hosts = NetApi.inst.PushSystemHosts;
        if (!GameEngine.Instance.ChatEnabled || hosts == null || hosts.Count == 0)
        {
            Finish();
            return;
        }
        NetApi.inst.ResetRTM();
        _taskId = TaskManager.Instance.Execute(new RTMDispatchTask());
        Oscillator.Instance.updateEvent += OnUpdate;
    }

    private void OnUpdate(double t)
    {
        if (_taskId > 0 && TaskManager.Instance.IsFinish(_taskId))
            Finish();
    }

    protected override void OnDispose()
    {
        if (Oscillator.IsAvailable)
            Oscillator.Instance.updateEvent -= OnUpdate;
    }

    protected override void Finish()
    {
        if (IsDestroy)
            return;
        _taskId = -1;
        if (Oscillator.IsAvailable)
            Oscillator.Instance.updateEvent -= OnUpdate;
        base.Finish();
        RefreshProgress();
        Preloader.OnConnectRTMFinish();
    }
}
