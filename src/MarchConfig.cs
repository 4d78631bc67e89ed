/*
 * Holds fixed tuning numbers for drawing marches: a few float constants, per-troop formation and
 * unit presets, and missile timing tables. MarchInfo carries the formation spacing, formation
 * arrays and unit scale fields, and can print them with Show or copy them with HardCopy. BaseInfo
 * sets every field except unitSpeed, and each other preset derives from it and overrides only a
 * few fields, because a derived constructor runs after the BaseInfo one. One shared instance of
 * each preset is created statically, so code that changes a preset's fields changes it for every
 * reader unless it works on a HardCopy.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarchConfig {
    public const float FORMATION_DEFAULT_LENGTH = 1.32f;
    public const float UNIT_LOCAL_MOVE_SPEED = 0.7f;
    public const float MISSLE_LAST_STEP_TIME = 0.8f;
    public const float SHOOT_RANGE=.2f;
    public const float Aspect=2f;
    public class MarchInfo
    {
        public enum InfoType
        {
            Global,
            Infantry,
            Cavalry,
            Ranged,
            ArtyFar,
        }
        
        public float formationLineWidth;            //阵型列距
        public float formationLineStep;             //阵型行距
        public float formationHeadStep;             //阵型头部和尾部到两端距离
        public float formationTailStep;             //阵型头部和尾部到两端距离
        /// <summary>
        /// Every preset shown has three entries here, four in formation_action and two in
        /// unitStepCount.
        /// </summary>
        public UnityEngine.Vector2[] formation_move;
        public UnityEngine.Vector3[] formation_action;
        public float unitScale_move;
        public float unitScale_action;              //单位stepScale
        public float unitSpeed;                     //单位速度
        public int[] unitStepCount;                 //每阶段单位变化速度
        
        /// <summary>
        /// Builds a multi-line text dump by string concatenation; a null array prints the word null
        /// in place of its entries.
        /// </summary>
        public string Show()
        {
            string temp=string.Empty;
            temp+="Formation Data \n";
            temp+="Line Width : "+formationLineWidth+"\n";
            temp+="Line Step : "+formationLineStep+"\n";
            temp+="Head Step : "+formationHeadStep+"\n";
            temp+="Line Tail : "+formationTailStep+"\n";

            temp+="Foramtion (move) : \n";
            if(formation_move==null)
            {
                temp+="null";
            }
            else
            {
                for(int i=0;i<formation_move.Length;i++)
                {
                    temp+="\t"+formation_move[i].ToString()+"\n";
                }
            }
            
            temp+="Formation (Action) : \n";
            if(formation_action==null)
            {
                temp+="null";
            }
            else
            {
                for(int i=0;i<formation_action.Length;i++)
                {
                    temp+="\t"+formation_action[i].ToString()+"\n";
                }
            }
            
            temp+="\n";
            temp+="Unit Data \n";
            temp+="Scale (move) : "+unitScale_move+"\n";
            temp+="Scale (action) : "+unitScale_action+"\n";
            temp+="Speed : "+unitSpeed+"\n";
            temp+="Step (Action) : \n";
            if(unitStepCount==null)
            {
                temp+="null";
            }
            else
            {
                for(int i=0;i<unitStepCount.Length;i++)
                {
                    temp+="\t"+unitStepCount[i].ToString()+"\n";
                }              
            }

            return temp;
        }
        
        /// <summary>
        /// Copies the scalars and rebuilds each array element by element, so the copy shares no
        /// array with orgData; orgData and its three arrays must be non-null, or a Length read
        /// throws NullReferenceException.
        /// </summary>
        public void HardCopy(MarchConfig.MarchInfo orgData)
        {
            formationLineWidth=orgData.formationLineWidth;
            formationLineStep=orgData.formationLineStep;
            formationHeadStep=orgData.formationHeadStep;
            formationTailStep=orgData.formationTailStep;          
            
            formation_move=new UnityEngine.Vector2[orgData.formation_move.Length];
            for(int i=0;i<orgData.formation_move.Length;i++)
            {
                formation_move[i]=orgData.formation_move[i];
            }
            
            formation_action=new UnityEngine.Vector3[orgData.formation_action.Length];
            for(int i=0;i<orgData.formation_action.Length;i++)
            {
                formation_action[i]=orgData.formation_action[i];
            }
            
            unitScale_move=orgData.unitScale_move;
            unitScale_action=orgData.unitScale_action;
            unitSpeed=orgData.unitSpeed;
            
            unitStepCount=new int[orgData.unitStepCount.Length];
            for(int i=0;i<orgData.unitStepCount.Length;i++)
            {
                unitStepCount[i]=orgData.unitStepCount[i];
            }
        }

    }

    public class BaseInfo : MarchInfo
    {
        public BaseInfo()
        {
            // These are the defaults inherited by every preset below; unitSpeed is not set here,
            // so it keeps the float default 0.
            formationLineWidth = 0.45f;
            formationLineStep = 0.26f;
            formationHeadStep = 0f;
            formationTailStep = 0.15f;
            formation_move = new Vector2[3] { new Vector2(1, 4), new Vector2(2, 5), new Vector2(3, 6) };
            formation_action = new Vector3[4] { new Vector3(0.6f, 0f, 0f), new Vector3(0, 0.48f, 0), new Vector3(-.6f, 0, 0), new Vector3(0f, -.33f, 0f) };
            unitScale_move = 0.12155f;
            unitScale_action = 0.09f;
            unitStepCount = new int[2] { 10000, 50000 };
        }
    }

    public class InfantryInfo : BaseInfo
    {
        /// <summary>
        /// Same as BaseInfo except the tail step, which is 0.26 instead of 0.15.
        /// </summary>
        public InfantryInfo()
        {
            formationTailStep = 0.26f;
        }
    }

    public class CavalryInfo : BaseInfo
    {
        public CavalryInfo()
        {
            // Overrides the line step (0.26 to 0.495), the tail step (0.15 to 0.01) and both
            // formation arrays; width, head step, scales and step counts stay at the base values.
            formationLineStep = 0.495f;
            formationTailStep = 0.01f;
            formation_move = new Vector2[3] { new Vector2(1, 3), new Vector2(2, 3), new Vector2(2, 4) };
            formation_action = new Vector3[4] { new Vector3(0.75f, 0f, 0f), new Vector3(0, 0.54f, 0), new Vector3(-.75f, 0, 0), new Vector3(0f, -.44f, 0f) };
        }
    }
    
    public class RangeInfo : BaseInfo
    {
        public RangeInfo()
        {
           // Only formation_action changes: the first entry becomes (0.3, 0.3, 1.3) and the other
           // three become zero.
           formation_action = new Vector3[4] { new Vector3(.3f, .3f, 1.3f), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0) };
        }
    }
    public class ArtyFarInfo : BaseInfo
    {
        public ArtyFarInfo()
        {
            // Assigns the same 0.26 the base already sets; the head step becomes SHOOT_RANGE, 0.2,
            // where the base has 0.
            formationLineStep = 0.26f;
            formationHeadStep=SHOOT_RANGE;
            formation_move = new Vector2[3] { new Vector2(1, 1), new Vector2(1, 2), new Vector2(1, 3) };
            formation_action = new Vector3[4] { new Vector3(.55f, .55f, 1.7f), Vector3.zero, Vector3.zero, Vector3.zero };
        }
    }

    public class DragonInfo : BaseInfo
    {
        public DragonInfo()
        {
            // All three move entries are (1, 1) and both unit scales are 1, against 0.12155 and
            // 0.09 in the base.
            formation_move = new Vector2[3] { new Vector2(1, 1), new Vector2(1, 1), new Vector2(1, 1) };
            unitScale_move = 1f;
            unitScale_action = 1f;
        }
    }

    public class DarkKnightInfo : BaseInfo
    {
        public DarkKnightInfo()
        {
            // Takes a line width of 0.7 and both unit scales of 0.8 from the class constants; the
            // step counts become 1 and 1 instead of 10000 and 50000.
            formationLineWidth = UNIT_LOCAL_MOVE_SPEED;
            formation_move = new Vector2[3] { new Vector2(1, 3), new Vector2(1, 3), new Vector2(1, 3) };
            unitScale_move = MISSLE_LAST_STEP_TIME;
            unitScale_action = MISSLE_LAST_STEP_TIME;
            unitStepCount = new int[2] { 1, 1 };
        }
    }

    //导弹飞行时间
    public static readonly Dictionary<MarchViewControler.TroopViewType, float> MissileLastTimeMap = new Dictionary<MarchViewControler.TroopViewType, float> { 
                                { MarchViewControler.TroopViewType.class_ranged, 1.05f },
                                { MarchViewControler.TroopViewType.class_artyfar, 1.71f }
                            };
    /// <summary>
    /// Both missile maps hold entries only for class_ranged and class_artyfar; reading any other
    /// troop type through the indexer throws KeyNotFoundException, so TryGetValue or ContainsKey is
    /// needed for other types.
    /// </summary>
    public static readonly Dictionary<MarchViewControler.TroopViewType, float> MissileDelayTimeMap = new Dictionary<MarchViewControler.TroopViewType, float> { 
                            { MarchViewControler.TroopViewType.class_ranged, 0.5f }, 
                            { MarchViewControler.TroopViewType.class_artyfar, 0.5f } 
                }; 

    /// <summary>
    /// Each field holds one shared preset instance; the fields are not readonly, so an assignment
    /// replaces the preset for every later reader.
    /// </summary>
    public static BaseInfo baseInfo = new MarchConfig.BaseInfo();
    public static InfantryInfo infantryInfo = new MarchConfig.InfantryInfo();
    public static CavalryInfo cavalryInfo = new MarchConfig.CavalryInfo();
    public static RangeInfo rangeInfo = new MarchConfig.RangeInfo();
    public static ArtyFarInfo artyFarInfo = new MarchConfig.ArtyFarInfo();
    public static DragonInfo dragonInfo=new MarchConfig.DragonInfo();
    public static DarkKnightInfo darkKnightInfo = new MarchConfig.DarkKnightInfo();
}
