/*
 * Entry point for the pressure test. Startup loads the board prefab, then the city prefab inside
 * it, hides the splash screen and plays board action 1. The AddTroops methods spawn one or ten
 * marches with dragon and troops, troops only, or dragon only. They call through the board field,
 * so the board must be loaded first.
 */
using UnityEngine;
using System;

public class PresureTest : MonoBehaviour
{
    public PresureController board;

    const string boardpath = "Prefab/OpeningCinematic/PresureBoard";
    const string citypath = "Prefab/OpeningCinematic/PresureCity";

    private static PresureTest _instance = null;

    public static PresureTest Instance
    {
        get
        {
            // Found once by a scene search and then cached; throws if no instance exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PresureTest)) as PresureTest;
                if (null == _instance)
                {
                    throw new ArgumentException("PresureTest hasn't been created yet.");
                }
            }
            return _instance;
        }
    }

    public void Startup()
    {
        PlayOpeningCinematic();
    }

    public void PlayOpeningCinematic()
    {
        AssetManager.Instance.LoadAsync(boardpath, (obj, ret) =>
        {
            GameObject gob = GameObject.Instantiate(obj) as GameObject;
            AssetManager.Instance.UnLoadAsset(boardpath);
            board = gob.GetComponent<PresureController>();
            AssetManager.Instance.LoadAsync(citypath, (objcity, retcity) =>
            {
                GameObject city = Utils.DuplicateGOB(objcity as GameObject, gob.transform);
                // The city is parented under the board, and its scale is set to one after
                // parenting.
                city.transform.localScale = Vector3.one;
                UI.UIManager.inst.splashScreen.gameObject.SetActive(false);
                // Runs only after both loads complete and the splash screen is hidden.
                board.PlayAction(1);
                AssetManager.Instance.UnLoadAsset(citypath);
            });
        });
    }

    public void AddTroops1()
    {
        board.GenerateOneTroop();
    }

    public void AddTroops2()
    {
        for (int i = 0; i < 10; i++)
        {
            board.GenerateOneTroop();
        }
    }

    public void AddTroops3()
    {
        board.GenerateOneTroop(false, true);
    }

    public void AddTroops4()
    {
        for (int i = 0; i < 10; i++)
        {
            board.GenerateOneTroop(false, true);
        }
    }

    public void AddTroops5()
    {
        board.GenerateOneTroop(true, false);
    }

    public void AddTroops6()
    {
        for (int i = 0; i < 10; i++)
        {
            board.GenerateOneTroop(true, false);
        }
    }
}
