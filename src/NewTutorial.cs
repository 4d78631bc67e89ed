using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

/// <summary>
/// The tutorials: their steps (the TutorialSource asset: step sequences, and the pipelines that
/// order step names), the player's progress in each pipeline (the step to go on from, or
/// "finished"), kept for the player and sent to the server, and the loading of a pipeline's
/// remaining steps into TutorialManager. skipTutorial turns every tutorial off.
/// </summary>
public class NewTutorial
{
    public const string FINISHED = "finished";
    private const string SOURCE_PATH = "Tutorial/TutorialSource";
    private const string RECORD_KEY = "new_tutorial_record";
    private const string BEGINNER = "beginner";
    private const string TESTB_BEGINNER = "testb_beginner";

    public static bool skipTutorial;

    private static NewTutorial _instance;

    public static NewTutorial Instance
    {
        get
        {
            if (_instance == null)
                _instance = new NewTutorial();
            return _instance;
        }
    }

    private TutorialSource _dataSource;
    private NewTutorialRecord _record;
    private string _pipeline;

    public TutorialSource DataSource
    {
        get
        {
            if (_dataSource == null)
            {
                TextAsset asset = AssetManager.Instance.HandyLoad(SOURCE_PATH, typeof(TextAsset)) as TextAsset;
                if (asset != null && !string.IsNullOrEmpty(asset.text))
                    _dataSource = JsonReader.Deserialize<TutorialSource>(asset.text);
                if (_dataSource == null)
                    _dataSource = new TutorialSource();
            }
            return _dataSource;
        }
    }

    private NewTutorialRecord Record
    {
        get
        {
            if (_record == null)
            {
                _record = new NewTutorialRecord();
                Hashtable saved = Utils.Json2Object(PlayerPrefsEx.GetStringByUid(RECORD_KEY), true) as Hashtable;
                if (saved != null)
                {
                    foreach (DictionaryEntry entry in saved)
                    {
                        if (entry.Value != null)
                            _record.currentProcess[entry.Key.ToString()] = entry.Value.ToString();
                    }
                }
            }
            return _record;
        }
    }

    /// <summary>
    /// The step the pipeline goes on from, "finished", or empty when it never started.
    /// </summary>
    public string GetRecordPoint(string pipeline)
    {
        string point;
        if (pipeline != null && Record.currentProcess.TryGetValue(pipeline, out point))
            return point;
        return string.Empty;
    }

    /// <summary>
    /// A copy of the progress, to change and hand to SetTutorialProgress.
    /// </summary>
    public NewTutorialRecord GetNewRecord()
    {
        NewTutorialRecord copy = new NewTutorialRecord();
        foreach (KeyValuePair<string, string> pair in Record.currentProcess)
            copy.currentProcess.Add(pair.Key, pair.Value);
        return copy;
    }

    /// <summary>
    /// Takes the progress as the player's: kept on the device and sent to the server.
    /// </summary>
    public void SetTutorialProgress(NewTutorialRecord record)
    {
        if (record == null)
            return;
        _record = record;
        Hashtable process = new Hashtable();
        foreach (KeyValuePair<string, string> pair in record.currentProcess)
            process[pair.Key] = pair.Value;
        string json = Utils.Object2Json(process);
        PlayerPrefsEx.SetStringByUid(RECORD_KEY, json);
        Hashtable postData = new Hashtable();
        postData["tutorial"] = json;
        MessageHub.inst.GetPortByAction(PortType.PLAYER_TUTORIAL).SendLoader(postData, null, true, false);
    }

    /// <summary>
    /// Picks the pipeline that LoadTutorialData loads.
    /// </summary>
    public void InitTutorial(string pipeline)
    {
        _pipeline = pipeline;
    }

    /// <summary>
    /// Queues the steps of the picked pipeline from recordPoint (from its first step when the
    /// point is empty or not one of its steps) and starts them; a finished pipeline queues none.
    /// </summary>
    public void LoadTutorialData(string recordPoint)
    {
        if (skipTutorial || string.IsNullOrEmpty(_pipeline) || recordPoint == FINISHED)
            return;
        List<string> steps;
        if (!DataSource.pipeline.TryGetValue(_pipeline, out steps) || steps == null)
            return;
        int start = string.IsNullOrEmpty(recordPoint) ? 0 : steps.IndexOf(recordPoint);
        if (start < 0)
            start = 0;
        List<TutorialData> queue = new List<TutorialData>();
        for (int i = start; i < steps.Count; i++)
        {
            TutorialData step = FindStep(steps[i]);
            if (step != null)
                queue.Add(step);
        }
        if (queue.Count == 0)
            return;
        TutorialManager.Instance.DataQueue = queue;
        TutorialManager.Instance.Startup();
    }

    /// <summary>
    /// After a building is done, goes on with the beginner tutorial of the player's variant where
    /// it stopped, unless it is finished or a tutorial is running.
    /// </summary>
    public void CheckTrigger(BuildingController building)
    {
        if (skipTutorial || building == null || TutorialManager.Instance.IsRunning)
            return;
        string pipeline = TutorialManager.Instance.Resolution == TutorialManager.ABTestType.Basic ? BEGINNER : TESTB_BEGINNER;
        string point = GetRecordPoint(pipeline);
        if (point == FINISHED)
            return;
        InitTutorial(pipeline);
        LoadTutorialData(point);
    }

    /// <summary>
    /// Drops the loaded steps and the picked pipeline; the progress is read again on next use.
    /// </summary>
    public void Dispose()
    {
        _dataSource = null;
        _record = null;
        _pipeline = null;
        _instance = null;
    }

    private TutorialData FindStep(string name)
    {
        List<TutorialSequence> sequences = DataSource.seqData;
        for (int i = 0; sequences != null && i < sequences.Count; i++)
        {
            List<TutorialData> steps = sequences[i].tData;
            for (int j = 0; steps != null && j < steps.Count; j++)
            {
                if (steps[j].name == name)
                    return steps[j];
            }
        }
        return null;
    }
}
