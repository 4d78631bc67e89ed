/*
 * Sample component: when no system is assigned but a path is, Start registers that path under the
 * fixed id "arrow_system" and fetches the system from the manager; source, target and shootNumber
 * are not read here.
 */
using UnityEngine;

/**
 * 用于测试MissileSystem的示例代码
 */
public class MissileSystemTest : MonoBehaviour
{
	public string missileSystemPath;
	public MissileSystem missileSystem;
	public GameObject source;
	public GameObject target;
	public int shootNumber = 10;

	// Use this for initialization
	void Start()
	{
		if (missileSystem == null && !string.IsNullOrEmpty(missileSystemPath)) {
			MissileSystemManager.Instance.RegisterMissileSystem("arrow_system", missileSystemPath);
			missileSystem = MissileSystemManager.Instance.GetMissileSystem("arrow_system");
		}
	}
	
}
