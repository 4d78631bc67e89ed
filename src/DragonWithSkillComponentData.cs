/*
 * Dragon data whose skill and skill_star dictionaries are keyed by skill group ID strings.
 */
using System.Collections.Generic;

public class DragonWithSkillComponentData : IComponentData
{
    public string level;
    public string tendency;
    public string no_dragon;
    public int artifact;
    public Dictionary<string, string> skill;
    public Dictionary<string, string> skill_star;
}
