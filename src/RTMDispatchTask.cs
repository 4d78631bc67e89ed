/*
 * Asks the first configured push-system host for the real-time messaging gateway address, stores
 * it on NetApi and marks the task finished. The host must take the form "ip:port". Any exception,
 * including a missing or non-numeric port, records a dispatch error status and its message
 * instead, and still marks the task finished.
 */
using UnityEngine;
using System.Collections;

public class RTMDispatchTask : AsynTask
{
    public RTMDispatchTask():base()
    {

    }

    public override void Execute()
    {
        ArrayList hosts = NetApi.inst.PushSystemHosts;
        string url_ = string.Empty;
        if (hosts != null && hosts.Count > 0)
        {
            try
            {
                string host = hosts[0] as string;
                if (string.IsNullOrEmpty(host))
                    return;
                string ip = host.Split(':')[0];
                int port = int.Parse(host.Split(':')[1]);
                Rtm.Rpc.TDispatchClient dispatcher_client = new Rtm.Rpc.TDispatchClient(ip, port, NetApi.inst.ConnectTimout);
                url_ = dispatcher_client.Get("rtmGated");
                NetApi.inst.RTM_URL = url_;
                IsFinish = true;
            }
            catch (System.Exception e)
            {
                NetApi.inst.RTM_Status = NetApi.RTMSTATE.DispatchError;
                NetApi.inst.RTMError = e.Message;
                IsFinish = true;
            }
        }
    }
}
