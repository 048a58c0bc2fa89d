// Stand-in for the game's own types: a character moved through its body, the player and its states (plain fields
// that the host sets), skills, status effects, inventory, items and the skills dialog, as far as the plug-in calls them.
using System.Collections.Generic;using UnityEngine;
public class Game:MonoBehaviour{public static float m_skillGainRate=1;}
public class Character:MonoBehaviour{public Rigidbody m_body,m_lastGroundBody;public bool m_sliding,m_slipping,m_iceShoes;public Vector3 m_moveDir;public float m_walkSpeed=4,m_runSpeed=7;SEMan m_seman;
public SEMan GetSEMan(){return m_seman??=new SEMan{m_character=this};}public Vector3 GetMoveDir(){return m_moveDir;}
protected virtual bool CheckRun(Vector3 moveDir,float dt){return false;}
/// <summary>
/// Sets the body's velocity for the step: the move direction times the walk or run speed, plus the ground's.
/// The body moves later, in Physics.Simulate.
/// </summary>
public void CustomFixedUpdate(float dt){Vector3 ground=m_lastGroundBody?m_lastGroundBody.GetPointVelocity(m_body.position):Vector3.zero;m_body.linearVelocity=m_moveDir*(CheckRun(m_moveDir,dt)?m_runSpeed:m_walkSpeed)+ground;}
}
public class Player:Character{public static Player m_localPlayer;public float m_stamina=100,m_runStaminaDrain=10,m_maxCarryWeight=300;public bool m_run,m_onGround=true,m_swimming,m_flying,m_riding,m_attached,m_attachedToShip,m_knockedBack,m_staggering,m_dodge,m_dead,m_intro,m_cutscene,m_teleporting,m_attack;public Ship m_ship;public readonly Inventory m_inventory=new Inventory();bool m_running;
public void SetLocalPlayer(){m_localPlayer=this;}
/// <summary>
/// Asked to run and with stamina left, the player runs and spends stamina for the step.
/// </summary>
protected override bool CheckRun(Vector3 moveDir,float dt){m_running=m_run&&m_stamina>0;if(m_running)RPC_UseStamina(0,m_runStaminaDrain*dt);return m_running;}
public void RPC_UseStamina(long sender,float v){m_stamina-=v;}
public bool IsRunning(){return m_running;}public bool IsOnGround(){return m_onGround;}public bool IsEncumbered(){return m_inventory.GetTotalWeight()>GetMaxCarryWeight();}
public bool IsSwimming(){return m_swimming;}public bool IsFlying(){return m_flying;}public bool IsRiding(){return m_riding;}public bool IsAttached(){return m_attached;}
public Ship GetStandingOnShip(){return m_ship;}public bool IsAttachedToShip(){return m_attachedToShip;}public bool IsKnockedBack(){return m_knockedBack;}public bool IsStaggering(){return m_staggering;}
public bool InDodge(){return m_dodge;}public bool IsDead(){return m_dead;}public bool InIntro(){return m_intro;}public bool InCutscene(){return m_cutscene;}public bool IsTeleporting(){return m_teleporting;}public bool InAttack(){return m_attack;}
public Skills GetSkills(){return GetComponent<Skills>();}public Inventory GetInventory(){return m_inventory;}
public float GetMaxCarryWeight(){float limit=m_maxCarryWeight;GetSEMan().ModifyMaxCarryWeight(m_maxCarryWeight,ref limit);return limit;}
public void RaiseSkill(Skills.SkillType skill,float value){float multiplier=1;GetSEMan().ModifyRaiseSkill(skill,ref multiplier);GetSkills().RaiseSkill(skill,value*multiplier);}
public void OnDeath(){m_dead=true;}
public bool TeleportTo(Vector3 pos,Quaternion rot,bool distantTeleport){m_body.position=pos;return true;}
}
public class Skills:MonoBehaviour{public enum SkillType{None,Run}
public class SkillDef{public SkillType m_skill;public Sprite m_icon;public float m_increseStep=1;}
public class Skill{public SkillDef m_info;public float m_level,m_accumulator;public Skill(SkillDef info){m_info=info;}
/// <summary>
/// The game's own raise: one level at most, when the accumulator reaches the next level, which empties it.
/// </summary>
public bool Raise(float factor){m_accumulator+=m_info.m_increseStep*factor*Game.m_skillGainRate;if(m_level>=100||m_accumulator<m_level+1)return false;m_level++;m_accumulator=0;return true;}}
public List<SkillDef> m_skills=new List<SkillDef>();Dictionary<SkillType,Skill> m_skillData=new Dictionary<SkillType,Skill>();
void Awake(){}
public void RaiseSkill(SkillType skillType,float factor){if(!m_skillData.TryGetValue(skillType,out var skill)){var def=m_skills.Find(candidate=>candidate.m_skill==skillType);if(def==null)return;m_skillData[skillType]=skill=new Skill(def);}skill.Raise(factor);}
/// <summary>
/// Replaces the skills with the levels a save holds, for the skills this game defines.
/// </summary>
public void Load(Dictionary<SkillType,float> levels){m_skillData=new Dictionary<SkillType,Skill>();foreach(var saved in levels){var def=m_skills.Find(candidate=>candidate.m_skill==saved.Key);if(def!=null)m_skillData[saved.Key]=new Skill(def){m_level=saved.Value};}}
public List<Skill> GetSkillList(){return new List<Skill>(m_skillData.Values);}
}
public class SkillsDialog:MonoBehaviour{public List<Skills.Skill> m_skills;public void Setup(Player player){m_skills=player.GetSkills().GetSkillList();}}
public class StatusEffect{public float m_raiseSkillModifier,m_addMaxCarryWeight;}
public class SEMan{public Character m_character;public readonly List<StatusEffect> m_statusEffects=new List<StatusEffect>();
public void ModifyRaiseSkill(Skills.SkillType skill,ref float multiplier){foreach(var effect in m_statusEffects)multiplier+=effect.m_raiseSkillModifier;}
public void ModifyMaxCarryWeight(float baseLimit,ref float limit){foreach(var effect in m_statusEffects)limit+=effect.m_addMaxCarryWeight;}
}
public class Inventory{public float m_totalWeight;public float GetTotalWeight(){return m_totalWeight;}}
public class ObjectDB:MonoBehaviour{public static ObjectDB instance;public List<GameObject> m_items=new List<GameObject>();void Awake(){instance=this;}public GameObject GetItemPrefab(string name){return m_items.Find(item=>item.name==name);}}
public class ItemDrop:MonoBehaviour{public ItemData m_itemData=new ItemData();public class ItemData{public SharedData m_shared=new SharedData();public class SharedData{public Sprite[] m_icons;}}}
public class ZNetView:MonoBehaviour{public bool m_valid=true,m_owner=true;public bool IsValid(){return m_valid;}public bool IsOwner(){return m_owner;}}
public class Ship:MonoBehaviour{}
