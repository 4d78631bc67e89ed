/*
 * Runs callback tasks on the main update loop and runs them again after failures, until they
 * succeed or a time limit passes. Execute stamps the start time and queues the task. Each Process
 * call drains the queue, running tasks whose retry interval has elapsed and parking the rest in
 * _waits, which go back into the queue on the next call. A run does not requeue itself: the
 * callback's result must be reported through SetSuccess, which finishes the task on success or on
 * timeout and otherwise queues it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 
///         AutoRetryTask task = new AutoRetryTask();
///         task.ExecuteHandler += Send;
///         int taskId = TaskManager.Instance.Execute(task);
///         
///         //本地任务
///         private void Send()
///         {
///            UIHttput.Instance.Request( wwwUrl, success =>
///            {
///               //如果返回结果为失败，TaskManager会自动发起重试操作
///               //如果返回结果为成功，需要设置该任务成功
///               TaskManager.Instance.SetAutoRetryTask(taskId, true);
///               
///            });
///         }
/// </summary>
public class AutoRetryTask : BaseTask
{
    private bool isWait = false;

    public Action ExecuteHandler;

    //任务开始执行时间点
    private int _startTime;

    //任务执行完成时间点
    private int _executeTime = -1;

    //最大重试执行次数
    private int _retryMaxTime = 30;

    //任务执行是否成功
    private bool _success;

    //任务重试间隔时间
    private float _checkIntervalTime = 2.0f;

    public AutoRetryTask()
    {
        
    }

    public float IntervalTime
    {
        set { _checkIntervalTime = value; }
        get { return _checkIntervalTime; }
    }

    /// <summary>
    /// ExecuteTime holds whole seconds while Time.time is fractional. For example, a run at 5.7 s
    /// stores 5, so with the default 2.0 interval the next run is allowed at 7.0 s. Before the
    /// first run ExecuteTime is -1, so the first run waits until Time.time reaches 1.0.
    /// </summary>
    public bool CanRetry
    {
       get{
          if(Time.time - ExecuteTime >= _checkIntervalTime)
           return true;
          return false;
        }
    }

    public void Wait()
    {
        if (!isWait)
            isWait = true;
    }

    public override void Execute()
    {
        isWait = false;

        if (ExecuteHandler != null)
            ExecuteHandler();
    }

    public int RetryMaxTime
    {
        set { _retryMaxTime = value; }
        get { return _retryMaxTime; }
    }

    public int StartTime
    {
        set { _startTime = value; }
        get { return _startTime; }
    }

    public int ExecuteTime
    {
        get { return _executeTime; }
        set { _executeTime = value; }
    }

    public bool Success
    {
        set { _success = value; }
        get { return _success; }
    }
}

public class AutoRetryTaskModule
{
    private Dictionary<int, AutoRetryTask> _tasks = new Dictionary<int, AutoRetryTask>();
    private Queue<AutoRetryTask> _retryList = new Queue<AutoRetryTask>();

    //挂起时，可再次插入列表
    private List<AutoRetryTask> _waits = new List<AutoRetryTask>();

    public AutoRetryTaskModule()
    {
       
    }

    private int Now
    {
        get
        {
            return (int)Time.time;
        }
    }

    public void SetSuccess(int taskId, bool isSuccess)
    {
        if (_tasks.ContainsKey(taskId))
        {
            var task = _tasks[taskId];
            task.Success = isSuccess;
            if (isSuccess) 
            {
                task.IsFinish = true;
            }
            else
            {
                // RetryMaxTime is compared against elapsed whole seconds since Execute, not
                // against a count of attempts. For example, a task started at 10 that fails at 41
                // gives 31 >= 30, so it ends as finished with Success still false.
                int interval = Now - task.StartTime;
                if (interval >= task.RetryMaxTime)
                {
                    task.IsFinish = true;
                }
                else 
                {
                    _retryList.Enqueue(task);
                }
            }
        }
    }

    public void Initialize()
    {
    }

    public void Remove(int taskId)
    {
        if (_tasks.ContainsKey(taskId))
            _tasks.Remove(taskId);
    }

    public void Process()
    {
        Check();
    }

    public void Execute(AutoRetryTask task)
    {
        task.StartTime = Now;
        _tasks.Add(task.TaskId, task);
        _retryList.Enqueue(task);
    }

    private void Check()
    {
        if (_waits.Count > 0)
        {
            for (int i = 0; i < _waits.Count; i++)
                _retryList.Enqueue(_waits[i]);
            _waits.Clear();
        }
            
        if (_retryList.Count == 0)
            return;
        
        // Tasks that just ran leave the queue here and come back only through SetSuccess. If a
        // callback reports failure synchronously, the task is requeued during this loop, is not
        // yet due, and so moves to _waits.
        while (_retryList.Count > 0)
        {
            var task = _retryList.Dequeue();
            if (task.CanRetry)
            {
                task.ExecuteTime = Now;
                task.Execute();
            }
              
            else
            {
                task.Wait();
                _waits.Add(task);     
            }
        }

        _retryList.Clear();
    }

    public bool IsFinish(int taskId)
    {
        if (_tasks.ContainsKey(taskId))
            return _tasks[taskId].IsFinish;
        return false;
    }

    public void Dispose()
    {
        _tasks.Clear();
    }
}
