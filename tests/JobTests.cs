/*
 * Runs the loaded plug-in end to end inside a Host, which each test disposes through using.
 * JobTests covers loading, training Carrying by walking or running under load, blocked awards,
 * moving supports, teleports, saved levels and the icon. SettingsTests covers how setting changes
 * reach the live balance, which happens only on Frame.
 */
using System;using System.Collections.Generic;using System.Linq;using BepInEx.Configuration;using HarmonyLib;using IronShoulders;using IronShoulders.Core;using Jotunn.Configs;using Jotunn.Managers;using UnityEngine;using Xunit;
public class JobTests{
/// <summary>
/// ConfigFile.Bind returns an entry that is already bound and ignores the new default, so this
/// reads the plug-in's own value.
/// </summary>
[Fact]public void LoadBindsTheSettingsAndRegistersCarryingAndUnloadLeavesNoPatch(){using var host=new Host();var config=host.Plugin.Config;
Assert.True(config.Bind("General","Enabled",false).Value);
var defaults=new Dictionary<string,double>{["Progression/WalkTrainingHours"]=35,["Progression/RunTrainingHours"]=25,["Progression/MinLoadRatio"]=.3,["Progression/FullLoadRatio"]=.6,["Progression/MovementSpeedForFullXp"]=1,["Progression/StaminaBonusMax"]=.15,["Progression/StaminaPerMeterReference"]=1,["Reward/MaxCarryBonus"]=150};
// Each setting is read back by binding it again with a dummy default, and it must carry admin-only
// ConfigurationManagerAttributes as its first tag.
foreach(var setting in defaults){var key=setting.Key.Split('/');var entry=config.Bind(key[0],key[1],0.0);Assert.Equal(setting.Value,entry.Value);Assert.True(((ConfigurationManagerAttributes)entry.Description.Tags[0]).IsAdminOnly);}
int id=(int)host.Carrying;Assert.NotEqual(0,id);Assert.Contains("[Info   :IronShoulders] IronShoulders 0.1.0; skill="+id+". Game acceptance pending.",host.Log.ToString());
// The name must be found both under the mod's token and under skill_ plus the numeric id, in both
// languages.
var localization=LocalizationManager.Instance.GetLocalization();foreach(var (language,name) in new[]{("English","Carrying"),("Russian","Переноска")}){Assert.Equal(name,localization.GetTranslations(language)["ironshoulders_carrying"]);Assert.Equal(name,localization.GetTranslations(language)["skill_"+id]);}
bool Patched(){return Harmony.GetAllPatchedMethods().Any(method=>Harmony.GetPatchInfo(method).Owners.Contains(Plugin.Guid));}
// Destroying the loader must remove every patch owned by the plug-in's Guid.
Assert.True(Patched());UnityEngine.Object.Destroy(host.Loader);Assert.False(Patched());}
/// <summary>
/// award is one step's pay at full load; n steps pay n-1 awards, since 4501 steps give 4500.
/// </summary>
[Fact]public void WalkingWithALoadTrainsOnTheModsCurveAndALightLoadNothing(){using var host=new Host();double award=Balance.Default.BaseXpPerSecond*.02;
// A load of 60 is below the minimum ratio of a 300 capacity and earns nothing.
var light=host.NewPlayer(60);host.Steps(light,50);Assert.Equal(0,host.Experience(light));
// 135 of 300 gives a load factor of 0.5, so the single paid step earns half an award.
var half=host.NewPlayer(135);host.Steps(half,2);Assert.Equal(award*.5,host.Experience(half),7);
var full=host.NewPlayer();host.Steps(full,4501);Assert.Equal(4,host.Skill(full).m_level);Assert.Equal(4500*award,host.Experience(full),2);}
[Fact]public void RunningTrainsFasterAndMoreWithStaminaSpentInTheRunCheck(){using var host=new Host();
double Award(bool run,float drain){var player=host.NewPlayer();player.m_run=run;player.m_runStaminaDrain=drain;host.Steps(player,2);return host.Experience(player);}
// Walking ignores the drain, so ran over walked isolates RunMultiplier; a drain of 10 in the run
// check adds 15%.
double walked=Award(false,10),ran=Award(true,0);Assert.Equal(Balance.Default.RunMultiplier,ran/walked,4);Assert.Equal(1.15,Award(true,10)/ran,4);}
[Fact]public void EffectsAndGainRateInForceDuringAStepScaleItsAward(){using var host=new Host();
// The effect or rate holds only during the first call and is reset before the paying one, so the
// award must use what held during the step.
double Award(Action<Player> during){var player=host.NewPlayer();during(player);host.Steps(player,1);player.GetSEMan().m_statusEffects.Clear();Game.m_skillGainRate=1;host.Steps(player,1);return host.Experience(player);}
// A raise modifier of 0.5 gives 1.5 times the plain award, and a gain rate of 2 doubles it.
double plain=Award(player=>{});Assert.Equal(1.5*plain,Award(player=>player.GetSEMan().m_statusEffects.Add(new StatusEffect{m_raiseSkillModifier=.5f})),7);Assert.Equal(2*plain,Award(player=>Game.m_skillGainRate=2),7);}
/// <summary>
/// Run goes through the game's raise, not the mod's curve, which leaves level 1 with nothing
/// accumulated.
/// </summary>
[Fact]public void RaisingAnotherSkillTakesTheGamesOwnRaise(){using var host=new Host();var player=host.NewPlayer();player.RaiseSkill(Skills.SkillType.Run,10);
var run=player.GetSkills().GetSkillList().Find(skill=>skill.m_info.m_skill==Skills.SkillType.Run);Assert.Equal(1,run.m_level);Assert.Equal(0,run.m_accumulator);}
[Fact]public void BlockedMotionEarnsNothing(){using var host=new Host();var player=host.NewPlayer();var ship=new GameObject("Ship").AddComponent<Ship>();
// Each condition blocks awards while it is on; a weight of 400 is over capacity, while 250 is an
// ordinary load.
var conditions=new Action<bool>[]{on=>player.GetComponent<ZNetView>().m_owner=!on,on=>player.m_moveDir=new Vector3(0,0,on?0:1),on=>player.m_onGround=!on,on=>player.m_inventory.m_totalWeight=on?400:250,on=>player.m_swimming=on,on=>player.m_flying=on,on=>player.m_riding=on,on=>player.m_attached=on,on=>player.m_ship=on?ship:null,on=>player.m_attachedToShip=on,on=>player.m_knockedBack=on,on=>player.m_staggering=on,on=>player.m_dodge=on,on=>player.m_sliding=on,on=>player.m_slipping=on,on=>player.m_dead=on,on=>player.m_intro=on,on=>player.m_cutscene=on,on=>player.m_teleporting=on,on=>player.m_attack=on};
// Three blocked steps must change nothing; the two steps after switching off let the next
// condition start from a fresh award.
host.Steps(player,2);foreach(var condition in conditions){double before=host.Experience(player);Assert.True(before>0);condition(true);host.Steps(player,3);Assert.Equal(before,host.Experience(player));condition(false);host.Steps(player,2);}
// Slipping with ice shoes still trains.
double walked=host.Experience(player);player.m_slipping=player.m_iceShoes=true;host.Steps(player,2);Assert.True(host.Experience(player)>walked);}
[Fact]public void OnAMovingSupportOnlyOwnMovementCountsAndALostSupportNothing(){using var host=new Host();var raft=new GameObject("Raft").AddComponent<Rigidbody>();raft.linearVelocity=new Vector3(5,0,0);raft.rotation=new Quaternion(0,.6f,0,.8f);
Player Walk(Rigidbody support){var player=host.NewPlayer();player.m_walkSpeed=.5f;player.m_lastGroundBody=support;host.Steps(player,1);return player;}
// Walking on the moving raft must pay the same as walking on firm ground, so the raft's own motion
// is excluded.
var still=Walk(null);host.Steps(still,1);var carried=Walk(raft);host.Steps(carried,1);Assert.Equal(host.Experience(still),host.Experience(carried),7);
// The support is gone before the paid step, so that step earns nothing.
var stranded=Walk(raft);UnityEngine.Object.Destroy(raft);host.Steps(stranded,1);Assert.Equal(0,host.Experience(stranded));}
[Fact]public void ATeleportBetweenStepsDropsThatStepsAward(){using var host=new Host();var player=host.NewPlayer();host.Steps(player,1);player.TeleportTo(player.m_body.position,Quaternion.identity,false);host.Steps(player,1);Assert.Equal(0,host.Experience(player));}
/// <summary>
/// Level 50 at the default bonus of 150 adds 75 to the base 300, even for a player who is not
/// local.
/// </summary>
[Fact]public void ASavedLevelRaisesTheCarryWeightOfAnyPlayer(){using var host=new Host();host.NewPlayer();var other=host.NewPlayer(local:false);other.GetSkills().Load(Host.Save(host.Carrying,50));Assert.Equal(375,other.GetMaxCarryWeight());}
[Fact]public void ASaveWithoutTheSkillGetsItsEntryAndTheDialogListsIt(){using var host=new Host();var loaded=host.NewPlayer(local:false);loaded.GetSkills().Load(Host.Save(Skills.SkillType.Run,10));Assert.Equal(0,host.Skill(loaded).m_level);
// A player who was never loaded has no entry, yet the dialog must still list Carrying.
var fresh=host.NewPlayer(local:false);Assert.Null(host.Skill(fresh));var dialog=new GameObject("SkillsDialog").AddComponent<SkillsDialog>();dialog.Setup(fresh);Assert.Contains(dialog.m_skills,skill=>skill.m_info.m_skill==host.Carrying);}
[Fact]public void TheIconIsBeltStrengthsElseTheRunSkills(){using var host=new Host();var player=host.NewPlayer();Assert.Same(player.GetSkills().m_skills.Find(def=>def.m_skill==Skills.SkillType.Run).m_icon,host.Skill(player).m_info.m_icon);
// Once an ObjectDB holds an item named BeltStrength, new players get that item's first icon.
var belt=new Sprite();var objects=new GameObject("ObjectDB").AddComponent<ObjectDB>();var item=new GameObject("BeltStrength");item.AddComponent<ItemDrop>().m_itemData.m_shared.m_icons=new[]{belt};objects.m_items.Add(item);
Assert.Same(belt,host.Skill(host.NewPlayer()).m_info.m_icon);UnityEngine.Object.Destroy(objects.gameObject);}
}
/// <summary>
/// Settings, each seen through a player who is not the local one and whose save holds level 50: +75 at the defaults.
/// </summary>
public class SettingsTests{
static Player Saved(Host host){var player=host.NewPlayer(local:false);player.GetSkills().Load(Host.Save(host.Carrying,50));return player;}
[Fact]public void AChangePausesTrainingAndBonusUntilTheNextFrameAppliesIt(){using var host=new Host();var saved=Saved(host);var walker=host.NewPlayer();
// Until Frame, the pending change halts training and drops the bonus to the base 300; after it,
// 50% of 300 gives 450.
host.Plugin.Config.Bind("Reward","MaxCarryBonus",0.0).Value=300;host.Steps(walker,3);Assert.Equal(0,host.Experience(walker));Assert.Equal(300,saved.GetMaxCarryWeight());host.Frame();Assert.Equal(450,saved.GetMaxCarryWeight());}
[Fact]public void ARejectedBalanceWarnsAndKeepsThePreviousOne(){using var host=new Host();var saved=Saved(host);
// A full ratio of 0.2 is below the 0.3 minimum, so the whole batch is rejected, the bonus change
// included.
host.Plugin.Config.Bind("Progression","FullLoadRatio",0.0).Value=.2;host.Plugin.Config.Bind("Reward","MaxCarryBonus",0.0).Value=300;host.Frame();
Assert.Contains("[Warning:IronShoulders] Rejected balance settings; retaining the last valid snapshot (defaults on first load): Load ratios",host.Log.ToString());Assert.Equal(375,saved.GetMaxCarryWeight());}
[Fact]public void DisablingStopsTrainingAndBonusAndFreezesTheSkill(){using var host=new Host();var saved=Saved(host);var walker=host.NewPlayer();var enabled=host.Plugin.Config.Bind("General","Enabled",true);
// While disabled, walking earns nothing, a direct raise leaves level 50 and the bonus is gone.
enabled.Value=false;host.Frame();host.Steps(walker,3);saved.RaiseSkill(host.Carrying,100);Assert.Equal(0,host.Experience(walker));Assert.Equal(50,host.Skill(saved).m_level);Assert.Equal(300,saved.GetMaxCarryWeight());
enabled.Value=true;host.Frame();host.Steps(walker,2);Assert.True(host.Experience(walker)>0);Assert.Equal(375,saved.GetMaxCarryWeight());}
[Fact]public void ASynchronizationAppliesOnTheFirstFrameAfterIt(){using var host=new Host();var saved=Saved(host);
// A synchronized value waits for Frame just like a local change: 300 until then, 450 after.
SynchronizationManager.Synchronize(host.Plugin.Config,new Dictionary<string,object>{["Reward/MaxCarryBonus"]=300.0});Assert.Equal(300,saved.GetMaxCarryWeight());host.Frame();Assert.Equal(450,saved.GetMaxCarryWeight());}
}
