// The host's part for the tests, as example/ plays it: the plug-in loaded as the loader does, players around it,
// frames and physics steps.
using System;using System.Collections.Generic;using System.IO;using IronShoulders;using IronShoulders.Core;using Jotunn.Managers;using UnityEngine;using Xunit;
[assembly:CollectionBehavior(DisableTestParallelization=true)]
sealed class Host:IDisposable{
public readonly GameObject Loader=new GameObject("BepInEx_Manager");public readonly StringWriter Log=new StringWriter();public readonly Plugin Plugin;public readonly Skills.SkillType Carrying;
public Host(){Console.SetOut(Log);Plugin=Loader.AddComponent<Plugin>();Carrying=SkillManager.Instance.GetSkill(Plugin.SkillIdentifier).m_skill;}
public Player NewPlayer(float load=250,bool local=true){var body=new GameObject("Player");var player=body.AddComponent<Player>();player.m_body=body.AddComponent<Rigidbody>();body.AddComponent<ZNetView>();body.AddComponent<Skills>().m_skills.Add(new Skills.SkillDef{m_skill=Skills.SkillType.Run,m_icon=new Sprite()});player.m_inventory.m_totalWeight=load;player.m_moveDir=new Vector3(0,0,1);if(local)player.SetLocalPlayer();return player;}
public static Dictionary<Skills.SkillType,float> Save(Skills.SkillType skill,float level){return new Dictionary<Skills.SkillType,float>{[skill]=level};}
public void Frame(){Loader.SendMessage("Update");}
public void Steps(Player player,int count){for(int step=0;step<count;step++){player.CustomFixedUpdate(.02f);Physics.Simulate(.02f);}}
public Skills.Skill Skill(Player player){return player.GetSkills().GetSkillList().Find(skill=>skill.m_info.m_skill==Carrying);}
/// <summary>
/// All the Carrying experience a player has gained: the cost of the levels passed plus the accumulator.
/// </summary>
public double Experience(Player player){var skill=Skill(player);double total=skill.m_accumulator;for(int level=0;level<skill.m_level;level++)total+=Progression.Cost(level);return total;}
public void Dispose(){UnityEngine.Object.Destroy(Loader);Player.m_localPlayer=null;Game.m_skillGainRate=1;Console.SetOut(new StreamWriter(Console.OpenStandardOutput()){AutoFlush=true});}
}
