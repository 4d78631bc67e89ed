/*
 * Runs AsynTask objects one at a time, each on a new background thread, and records which task ids
 * have finished. Execute queues a task, and Check starts it only when nothing else is running.
 * Process must be called repeatedly from outside: it polls the running task's IsFinish flag, marks
 * that id done in _works, then starts the next queued task. The queue advances only after the task
 * itself sets IsFinish to true.
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// 异步线程任务
/// </summary>
public class AsynTask : BaseTask
{
    public AsynTask()
    {

    }
}

public class AsynTaskModule
{
    private bool _isRunning = false;
    private AsynTask _currentTask;
    private Queue<AsynTask> _pool = new Queue<AsynTask>();
    /// <summary>
    /// Maps each started task id to whether it has finished; ids still waiting in the queue have no
    /// entry yet.
    /// </summary>
    private Dictionary<int, bool> _works = new Dictionary<int, bool>();
    private int _taskId = 1;
    private bool _isDispose = true;

    public AsynTaskModule()
    {

    }

    public void Execute(AsynTask task)
    {
        _pool.Enqueue(task);
        Check();
    }

    private void Check()
    {
        if (_pool.Count <= 0)
            return;
        if (!_isRunning)
        {
            _currentTask = _pool.Dequeue();
            _currentTask.IsRunning = true;
            _isRunning = true;
            _works.Add(_currentTask.TaskId, false);
            // The thread runs the task's Execute override; the module never joins it and learns of
            // completion only through the IsFinish flag.
            Thread thread = new Thread(_currentTask.Execute);
            thread.Start();
        }
    }

    /// <summary>
    /// 移除某个任务
    /// </summary>
    /// <param name="taskId"></param>
    public void Remove(int taskId)
    {
        // Rebuilds the queue without the entries matching taskId and keeps the others in their
        // order; a task that has already started is not affected.
        List<AsynTask> de = new List<AsynTask>();
        foreach (AsynTask task in _pool)
        {
            if (task.TaskId != taskId)
            {
                de.Add(task);
            }
        }
        _pool.Clear();
        for (int i = 0; i < de.Count; i++)
        {
            _pool.Enqueue(de[i]);
        }
    }

    /// <summary>
    /// 某个任务是否结束
    /// </summary>
    /// <param name="taskId"></param>
    /// <returns></returns>
    public bool IsFinish(int taskId)
    {
        // An id that was never started, or whose entry was cleared by Dispose, reports false
        // instead of throwing.
        if (!_works.ContainsKey(taskId))
            return false;
        return _works[taskId];
    }

    public void Initialize()
    {
        _isDispose = false;
    }

    public void Process()
    {
        if (_isRunning)
        {
            if (_currentTask != null)
            {
                if (_currentTask.IsFinish)
                {
                    _works[_currentTask.TaskId] = true;
                    _isRunning = false;
                    Check();
                }
            }
        }
    }

    public void Dispose()
    {
        _isDispose = true;
        _pool.Clear();
        _works.Clear();
    }
}
