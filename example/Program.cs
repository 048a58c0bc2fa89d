// The host's part: loads the plug-in as the loader does, then plays one local player walking and running with a
// load. Arguments: the load in kg (200) and the minutes of game time for each (10).
using System;using System.Globalization;using Jotunn.Managers;using UnityEngine;using IronShoulders;
float load=args.Length>0?float.Parse(args[0],CultureInfo.InvariantCulture):200,minutes=args.Length>1?float.Parse(args[1],CultureInfo.InvariantCulture):10;
var loader=new GameObject("BepInEx_Manager");var plugin=loader.AddComponent<Plugin>();
var body=new GameObject("Player");var player=body.AddComponent<Player>();player.m_body=body.AddComponent<Rigidbody>();body.AddComponent<ZNetView>();
var skills=body.AddComponent<Skills>();skills.m_skills.Add(new Skills.SkillDef{m_skill=Skills.SkillType.Run,m_icon=new Sprite()});player.m_inventory.m_totalWeight=load;player.m_moveDir=new Vector3(0,0,1);player.SetLocalPlayer();
var carrying=SkillManager.Instance.GetSkill(Plugin.SkillIdentifier).m_skill;
// A frame a second, fifty physics steps a second; the player rests to full stamina each frame.
void Play(string how,bool run){player.m_run=run;for(int step=0;step<minutes*3000;step++){if(step%50==0){loader.SendMessage("Update");player.m_stamina=100;}player.CustomFixedUpdate(.02f);Physics.Simulate(.02f);}
var skill=skills.GetSkillList().Find(candidate=>candidate.m_info.m_skill==carrying);Console.WriteLine(FormattableString.Invariant($"{how} {minutes} min with {load} kg: Carrying level {skill.m_level}, experience {skill.m_accumulator:0.00}, max carry weight {player.GetMaxCarryWeight():0.0}"));}
Play("Walked",false);Play("Ran",true);UnityEngine.Object.Destroy(loader);
