/*
 * Routes tasks to two execution modules behind a lazily created singleton: AsynTask instances go
 * to the threaded queue, and other tasks go to the auto-retry module. Initialize must run before
 * any other call, because it creates the modules and hooks Process to the Oscillator update event
 * so both modules are polled on each update. Task ids come from one counter shared by both
 * modules, so Remove and IsFinish can ask both without knowing a task's kind.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the id and the running and finished flags that every managed task shares; Execute does
/// nothing unless a subclass overrides it.
/// </summary>
public abstract class BaseTask : TaskManager.ITask
{
    protected BaseTask()
    {

    }

    private bool _isRunning = false;
    private bool _isFinish = false;
    private int _taskId = 0;
    public int TaskId
    {
        get { return _taskId; }
        set { _taskId = value; }
    }

    /// <summary>
    /// 执行线程
    /// </summary>
    public virtual void Execute()
    {

    }

    public bool IsRunning
    {
        set { _isRunning = value; }
        get { return _isRunning; }
    }

    public bool IsFinish
    {
        set { _isFinish = value; }
        get { return _isFinish; }
    }
}

/// <summary>
/// 建议任务：尽量做到执行后结束
/// </summary>
public class TaskManager
{
    public interface ITask
    {
        int TaskId { get; set; }

        bool IsRunning { get; set; }

        bool IsFinish { get; set; }

        void Execute();
    }

    private AsynTaskModule _asynTaskModule;
    private AutoRetryTaskModule _retryModule;

    /// <summary>
    /// 任务编号, 整个任务启动以来， 会一直增加上去, 如果导致溢出， 应该另行处理，以确保不会与已有的任务编号冲突
    /// </summary>
    private int _taskId = 1;

    private static TaskManager _instance = null;

    public static TaskManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new TaskManager();
            return _instance;
        }
    }

    /// <summary>
    /// 把任务交付管理器执行,返回任务编号
    /// </summary>
    /// <param name="task"></param>
    /// <returns></returns>
    public int Execute(ITask task)
    {
        // Any task that is not an AsynTask is cast with as, so callers must pass either an
        // AsynTask or an AutoRetryTask.
        task.TaskId =  _taskId++;
        if (task is AsynTask)
        {
            _asynTaskModule.Execute(task as AsynTask);
        }
        else
        {
            _retryModule.Execute(task as AutoRetryTask);
        }
        return task.TaskId;
    }

    /// <summary>
    /// 移除某个任务
    /// </summary>
    /// <param name="taskId"></param>
    public void Remove(int taskId)
    {
        _asynTaskModule.Remove(taskId);
        _retryModule.Remove(taskId);
    }

    /// <summary>
    /// 任务是否执行结束
    /// </summary>
    /// <param name="taskId"></param>
    /// <returns></returns>
    public bool IsFinish(int taskId)
    {
        // The async module is asked first; an unknown id is false in both modules.
        bool ret = _asynTaskModule.IsFinish(taskId);
        if(!ret){
            ret = _retryModule.IsFinish(taskId);
        }
           
        return ret;
    }

    /// <summary>
    /// 设置AutoRetryTask任务执行是否成功
    /// </summary>
    /// <param name="taskId"></param>
    /// <param name="success"></param>
    public void SetAutoRetryTask(int taskId, bool success)
    {
        _retryModule.SetSuccess(taskId, success);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Initialize()
    {
        _asynTaskModule = new AsynTaskModule();
        _retryModule = new AutoRetryTaskModule();

        _asynTaskModule.Initialize();
        _retryModule.Initialize();

        Oscillator.Instance.updateEvent += Process;
    }

    /// <summary>
    /// 处理模块
    /// </summary>
    /// <param name="time"></param>
    void Process(double time)
    {
        _asynTaskModule.Process();
        _retryModule.Process();
    }
    
    public void Dispose()
    {
        // Resetting the counter makes ids restart at 1 after a later Initialize; the update hook
        // is removed only while the Oscillator is still available.
        _taskId = 1;
        _asynTaskModule.Dispose();
        _retryModule.Dispose();

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.updateEvent -= Process;
        }
    }
}
