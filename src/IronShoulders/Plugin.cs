/*
 * Registers a carrying skill that trains while the local player moves on foot under load, and
 * turns its level into extra maximum carry weight. Admin-only balance settings become a validated
 * snapshot. Any edit or server sync marks that snapshot stale and resets the tracker until Update
 * rebuilds it. Harmony patches wrap each physics step of the local player: the postfix samples
 * position, load and stamina, and the next prefix measures the player's own travel and awards
 * experience. Other patches send the skill's gains through the custom cost curve, add the carry
 * bonus and create the skill entry once skills load.
 */
using System;using System.Collections.Generic;using BepInEx;using BepInEx.Configuration;using HarmonyLib;using Jotunn.Configs;using Jotunn.Entities;using Jotunn.Managers;using Jotunn.Utils;using UnityEngine;using IronShoulders.Core;
namespace IronShoulders{
[BepInPlugin(Guid,"IronShoulders",Version)][BepInDependency(Jotunn.Main.ModGuid,"2.30.2")][NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod,VersionStrictness.Patch)][SynchronizationMode(AdminOnlyStrictness.IfOnServer)]
public sealed class Plugin:BaseUnityPlugin{
public const string Guid="callalix.IronShoulders",Version="0.1.0",SkillIdentifier="callalix.IronShoulders.carrying";
/// <summary>
/// Instance and Carrying are static so the Harmony patches can reach them; Carrying is only valid
/// after Awake registers the skill, and every patch shares the one Tracker.
/// </summary>
internal static Plugin Instance;internal static Skills.SkillType Carrying;internal readonly ConfigurationState Settings=new ConfigurationState();internal readonly MovementTracker Tracker=new MovementTracker();
/// <summary>
/// ApplySettings reads balanceEntries by index, so its order must match the order of the Bind calls
/// in Awake.
/// </summary>
ConfigEntry<bool> modEnabled;readonly List<ConfigEntry<double>> balanceEntries=new List<ConfigEntry<double>>();bool dirty,synchronizing;Harmony harmony;SkillConfig skillConfig;
/// <summary>
/// Both the live Enabled entry and the value held by the last applied snapshot must be on, and
/// training stays off from a settings change until the next Update applies it.
/// </summary>
internal bool Active=>modEnabled.Value&&Settings.Enabled&&!dirty&&!synchronizing;
void Awake(){Instance=this;
modEnabled=Config.Bind("General","Enabled",true,Description("Enable training and carry bonus; retain saved skill when disabled."));
Bind("Progression","WalkTrainingHours",35,"Active walking hours from level 0 to 100 at full load, without Rested.");
Bind("Progression","RunTrainingHours",25,"Active running hours with full stamina bonus, without Rested.");
Bind("Progression","MinLoadRatio",.30,"No training at or below this fraction of current maximum carry weight.");
Bind("Progression","FullLoadRatio",.60,"Full training coefficient at this fraction of current maximum carry weight.");
Bind("Progression","MovementSpeedForFullXp",1,"Own ground movement speed (m/s) needed to count all active time.");
Bind("Progression","StaminaBonusMax",.15,"Maximum relative bonus for stamina actually spent running.");
Bind("Progression","StaminaPerMeterReference",1,"Running stamina spent per metre for the full stamina bonus.");
Bind("Reward","MaxCarryBonus",150,"Additional carry weight at learned level 100, before the world multiplier.");
// The first ApplySettings builds the snapshot and clears dirty before any player exists.
Config.SettingChanged+=SettingsChanged;SynchronizationManager.OnSyncingConfiguration+=SyncStarting;SynchronizationManager.OnConfigurationSynchronized+=SyncFinished;ApplySettings();
skillConfig=new SkillConfig{Identifier=SkillIdentifier,Name="$ironshoulders_carrying",Description="$ironshoulders_carrying_description",IncreaseStep=1};
Carrying=SkillManager.Instance.AddSkill(skillConfig);if(Carrying==Skills.SkillType.None)throw new InvalidOperationException("Cannot register carrying skill");
var localization=LocalizationManager.Instance.GetLocalization();string language="English";
// The skill_ key needs the numeric skill type that AddSkill has just returned.
localization.AddTranslation(ref language,new Dictionary<string,string>{["ironshoulders_carrying"]="Carrying",["skill_"+((int)Carrying)]="Carrying",["ironshoulders_carrying_description"]="Increase carry weight by travelling on foot with a load."});
language="Russian";
localization.AddTranslation(ref language,new Dictionary<string,string>{["ironshoulders_carrying"]="Переноска",["skill_"+((int)Carrying)]="Переноска",["ironshoulders_carrying_description"]="Увеличивает грузоподъёмность при передвижении пешком с грузом."});
harmony=new Harmony(Guid);harmony.PatchAll(typeof(Plugin).Assembly);Logger.LogInfo("IronShoulders "+Version+"; skill="+((int)Carrying)+". Game acceptance pending.");}
static ConfigDescription Description(string text){return new ConfigDescription(text,null,new ConfigurationManagerAttributes{IsAdminOnly=true});}
void Bind(string section,string key,double value,string description){balanceEntries.Add(Config.Bind(section,key,value,Description(description)));}
/// <summary>
/// A change, including the Enabled toggle, only marks the snapshot stale; Update applies it, so
/// edits made in one frame are read together.
/// </summary>
void SettingsChanged(object sender,SettingChangedEventArgs args){dirty=true;Tracker.Reset();}
void SyncStarting(object sender,SyncingConfigurationEventArgs args){synchronizing=true;Tracker.Reset();}
/// <summary>
/// Values received from the server are applied by the next Update, after synchronizing is cleared.
/// </summary>
void SyncFinished(object sender,ConfigurationSynchronizationEventArgs args){synchronizing=false;dirty=true;Tracker.Reset();}
/// <summary>
/// Enabled is stored even when the balance values are rejected, and dirty is cleared either way, so
/// a rejected set is not retried each frame and stays in place until another change.
/// </summary>
void ApplySettings(){var input=new BalanceInput{WalkTrainingHours=balanceEntries[0].Value,RunTrainingHours=balanceEntries[1].Value,MinLoadRatio=balanceEntries[2].Value,FullLoadRatio=balanceEntries[3].Value,MovementSpeedForFullXp=balanceEntries[4].Value,StaminaBonusMax=balanceEntries[5].Value,StaminaPerMeterReference=balanceEntries[6].Value,MaxCarryBonus=balanceEntries[7].Value};string error;if(!Settings.Apply(modEnabled.Value,input,out error))Logger.LogWarning("Rejected balance settings; retaining the last valid snapshot (defaults on first load): "+error);dirty=false;Tracker.Reset();}
/// <summary>
/// Dropping the tracker whenever training is inactive or there is no local player keeps an old
/// sample from being awarded later.
/// </summary>
void Update(){if(dirty&&!synchronizing)ApplySettings();if(!Active||!Player.m_localPlayer)Tracker.Reset();}
/// <summary>
/// Takes the first icon of the BeltStrength item prefab and falls back to the Run skill's icon;
/// icon can still end up null.
/// </summary>
internal void UpdateIcon(Skills skills){Sprite icon=null;if(ObjectDB.instance){var prefab=ObjectDB.instance.GetItemPrefab("BeltStrength");var item=prefab?prefab.GetComponent<ItemDrop>():null;if(item&&item.m_itemData.m_shared.m_icons!=null&&item.m_itemData.m_shared.m_icons.Length>0)icon=item.m_itemData.m_shared.m_icons[0];}if(!icon){var running=skills.m_skills.Find(candidate=>candidate.m_skill==Skills.SkillType.Run);if(running!=null)icon=running.m_icon;}
// The icon goes to the Jotunn config, the skill definition and the runtime skill entry, each only
// where it exists.
skillConfig.Icon=icon;var def=skills.m_skills.Find(skill=>skill.m_skill==Carrying);if(def!=null)def.m_icon=icon;if(GameState.Data(skills).TryGetValue(Carrying,out var runtimeSkill))runtimeSkill.m_info.m_icon=icon;}
void OnDestroy(){Config.SettingChanged-=SettingsChanged;SynchronizationManager.OnSyncingConfiguration-=SyncStarting;SynchronizationManager.OnConfigurationSynchronized-=SyncFinished;Tracker.Reset();harmony?.UnpatchAll(Guid);if(Instance==this)Instance=null;}
}
/// <summary>
/// Data reads the private m_skillData dictionary of Skills, the runtime skill entries keyed by
/// skill type.
/// </summary>
internal static class GameState{internal static readonly AccessTools.FieldRef<Skills,Dictionary<Skills.SkillType,Skills.Skill>> Data=AccessTools.FieldRefAccess<Skills,Dictionary<Skills.SkillType,Skills.Skill>>("m_skillData");
/// <summary>
/// Refreshes the icon on every call, then adds a runtime carrying entry built from its definition
/// only when none exists and the definition is in m_skills.
/// </summary>
internal static void EnsureSkill(Player player){if(!player||Plugin.Instance==null)return;var skills=player.GetSkills();if(!skills)return;Plugin.Instance.UpdateIcon(skills);var data=Data(skills);if(data.ContainsKey(Plugin.Carrying))return;var def=skills.m_skills.Find(candidate=>candidate.m_skill==Plugin.Carrying);if(def!=null)data.Add(Plugin.Carrying,new Skills.Skill(def));}
internal static float LearnedLevel(Player player){if(!player||!player.GetSkills())return 0;return Data(player.GetSkills()).TryGetValue(Plugin.Carrying,out var skill)?skill.m_level:0;}
}
/// <summary>
/// End samples the local player's state after a physics step; the following Begin compares against
/// that sample and awards the interval. A sample is kept only when nothing blocked the motion, and
/// any mismatch drops it through Reset.
/// </summary>
internal sealed class MovementTracker{
static readonly AccessTools.FieldRef<Character,Rigidbody> Body=AccessTools.FieldRefAccess<Character,Rigidbody>("m_body"),Ground=AccessTools.FieldRefAccess<Character,Rigidbody>("m_lastGroundBody");
static readonly AccessTools.FieldRef<Character,bool> Sliding=AccessTools.FieldRefAccess<Character,bool>("m_sliding"),Slipping=AccessTools.FieldRefAccess<Character,bool>("m_slipping"),IceShoes=AccessTools.FieldRefAccess<Character,bool>("m_iceShoes");
/// <summary>
/// block, skillMultiplier and worldMultiplier are copied at sample time so the later award uses
/// those values.
/// </summary>
Player owner;bool sampled,inStep;Vector3 position,supportLocalPosition;Rigidbody support;double seconds,weight,capacity,expectedDistance,spent;bool running,hadSupport;MotionBlock block;float skillMultiplier,worldMultiplier;
internal bool Awarding{get;private set;}internal float AwardSkillMultiplier=>skillMultiplier;internal float AwardWorldMultiplier=>worldMultiplier;internal readonly RunStaminaMeter Stamina=new RunStaminaMeter();
internal static bool LocalOwner(Player player){if(!player||player!=Player.m_localPlayer)return false;var view=player.GetComponent<ZNetView>();return view&&view.IsValid()&&view.IsOwner();}
/// <summary>
/// Collects every reason the motion must not count; a result of None means free movement. m_sliding
/// always counts as sliding, a slip only without ice shoes.
/// </summary>
static MotionBlock Block(Player player){MotionBlock block=MotionBlock.None;if(!LocalOwner(player))block|=MotionBlock.NotLocalOwner;if(player.GetMoveDir().magnitude<=.1f)block|=MotionBlock.NoInput;if(!player.IsOnGround())block|=MotionBlock.Airborne;if(player.IsEncumbered())block|=MotionBlock.Overloaded;if(player.IsSwimming())block|=MotionBlock.Swimming;if(player.IsFlying())block|=MotionBlock.Flying;if(player.IsRiding())block|=MotionBlock.Riding;if(player.IsAttached())block|=MotionBlock.Attached;if(player.GetStandingOnShip()||player.IsAttachedToShip())block|=MotionBlock.Ship;if(player.IsKnockedBack()||player.IsStaggering())block|=MotionBlock.Knockback;if(player.InDodge())block|=MotionBlock.Dodge;if(Sliding(player)||Slipping(player)&&!IceShoes(player))block|=MotionBlock.Sliding;if(player.IsDead()||player.InIntro()||player.InCutscene()||player.IsTeleporting())block|=MotionBlock.Unavailable;if(player.InAttack())block|=MotionBlock.Attack;return block;}
static Point Point(Vector3 vector){return new Point(vector.x,vector.y,vector.z);}
internal void Begin(Player player){
if(!Plugin.Instance.Active||!LocalOwner(player)){Reset();return;}
if(owner!=player){Reset();owner=player;}MotionBlock now=Block(player);
if(sampled){
// The sampled start point is moved along with the ground rigidbody's current position and
// rotation, so being carried by a moving support is not counted as own travel.
Vector3 supportPosition=support?support.position+support.rotation*supportLocalPosition:position;
// Travel counts only if the player is still on the same ground body as when sampled and that body,
// if there was one, still exists.
double own=Motion.OwnDistance(Point(Body(player).position),Point(supportPosition),expectedDistance,block,now,support==Ground(player)&&(!hadSupport||support));
double xp=Plugin.Instance.Settings.Current.Experience(seconds,own,weight,capacity,running,spent);
// Awarding makes the progression and status effect patches use the captured multipliers; finally
// clears it even if RaiseSkill throws.
if(xp>0){Awarding=true;try{player.RaiseSkill(Plugin.Carrying,(float)xp);}finally{Awarding=false;}}
}
// Clearing sampled means each interval is awarded at most once.
sampled=false;inStep=true;Stamina.BeginStep(player);
}
/// <summary>
/// A call without a matching Begin for the same player resets the tracker.
/// </summary>
internal void End(Player player,float dt){
if(!inStep||owner!=player||!Plugin.Instance.Active||!LocalOwner(player)){Reset();return;}
// A blocked step or an invalid dt leaves no sample, so the next Begin awards nothing.
spent=Stamina.EndStep();inStep=false;block=Block(player);if(block!=MotionBlock.None||!Balance.Finite(dt)||dt<=0){sampled=false;return;}
position=Body(player).position;support=Ground(player);hadSupport=support;supportLocalPosition=support?Quaternion.Inverse(support.rotation)*(position-support.position):Vector3.zero;Vector3 supportVelocity=support?support.GetPointVelocity(position):Vector3.zero;expectedDistance=(Body(player).linearVelocity-supportVelocity).magnitude*dt;seconds=dt;weight=player.GetInventory().GetTotalWeight();capacity=player.GetMaxCarryWeight();running=player.IsRunning();if(!running)spent=0;
// Status effect and world gain multipliers are fixed now, so effects that start or end before the
// award do not change it.
skillMultiplier=1;player.GetSEMan().ModifyRaiseSkill(Plugin.Carrying,ref skillMultiplier);worldMultiplier=Game.m_skillGainRate;
sampled=true;}
internal void Reset(){owner=null;support=null;sampled=inStep=false;Awarding=false;Stamina.Reset();}}
/// <summary>
/// Only the local player's steps are tracked; if a step throws, the finalizer resets the tracker so
/// a half-finished step is never awarded.
/// </summary>
[HarmonyPatch(typeof(Character),nameof(Character.CustomFixedUpdate))] internal static class PhysicsStep{static void Prefix(Character __instance){if(__instance is Player player&&player&&player==Player.m_localPlayer)Plugin.Instance.Tracker.Begin(player);}static void Postfix(Character __instance,float dt){if(__instance is Player player&&player&&player==Player.m_localPlayer)Plugin.Instance.Tracker.End(player,dt);}static Exception Finalizer(Character __instance,Exception __exception){if(__exception!=null&&__instance==Player.m_localPlayer)Plugin.Instance.Tracker.Reset();return __exception;}}
/// <summary>
/// For the carrying skill the original Raise is skipped and TryRaise applies the cost curve,
/// reporting whether a level was gained; other skills run unchanged. While inactive, the carrying
/// skill gains nothing from any source.
/// </summary>
[HarmonyPatch(typeof(Skills.Skill),nameof(Skills.Skill.Raise))] internal static class CarryingProgression{static bool Prefix(Skills.Skill __instance,float factor,ref bool __result){var tracker=Plugin.Instance.Tracker;bool leveled;if(!Progression.TryRaise((int)__instance.m_info.m_skill,(int)Plugin.Carrying,ref __instance.m_level,ref __instance.m_accumulator,factor,__instance.m_info.m_increseStep,tracker.Awarding?tracker.AwardWorldMultiplier:Game.m_skillGainRate,out leveled,Plugin.Instance.Active))return true;__result=leveled;return false;}}
/// <summary>
/// During an award, the captured status effect multiplier replaces the one computed now for the
/// local player's carrying skill.
/// </summary>
[HarmonyPatch(typeof(SEMan),nameof(SEMan.ModifyRaiseSkill))] internal static class IntervalSkillEffects{static void Postfix(Character ___m_character,Skills.SkillType skill,ref float multiplier){var tracker=Plugin.Instance.Tracker;if(tracker.Awarding&&skill==Plugin.Carrying&&___m_character==Player.m_localPlayer)multiplier=tracker.AwardSkillMultiplier;}}
[HarmonyPatch(typeof(Player),nameof(Player.OnDeath))] internal static class PlayerDied{static void Postfix(Player __instance){if(__instance==Player.m_localPlayer)Plugin.Instance.Tracker.Reset();}}
[HarmonyPatch(typeof(Player),nameof(Player.TeleportTo))] internal static class PlayerTeleporting{static void Prefix(Player __instance){if(__instance==Player.m_localPlayer)Plugin.Instance.Tracker.Reset();}}
/// <summary>
/// Stamina used inside CheckRun is marked as running stamina by making the player the meter's
/// context; the finalizer restores the previous context even after an exception.
/// </summary>
[HarmonyPatch(typeof(Player),"CheckRun")] internal static class RunningContext{static void Prefix(Player __instance,out object __state){__state=Plugin.Instance.Tracker.Stamina.EnterRun(__instance);}static Exception Finalizer(object __state,Exception __exception){Plugin.Instance.Tracker.Stamina.ExitRun(__state);return __exception;}}
/// <summary>
/// Passes the drop in m_stamina across RPC_UseStamina to the meter, which ignores it outside the
/// current step and run context.
/// </summary>
[HarmonyPatch(typeof(Player),nameof(Player.RPC_UseStamina))] internal static class StaminaUsed{static void Prefix(float ___m_stamina,out float __state){__state=___m_stamina;}static void Postfix(Player __instance,float ___m_stamina,float __state){Plugin.Instance.Tracker.Stamina.Record(__instance,__state,___m_stamina);}}
/// <summary>
/// Applies to any player while training is active, and keeps the original limit if the sum would
/// not fit a float.
/// </summary>
[HarmonyPatch(typeof(SEMan),nameof(SEMan.ModifyMaxCarryWeight))] internal static class CarryReward{static void Postfix(Character ___m_character,ref float limit){var plugin=Plugin.Instance;var player=___m_character as Player;if(plugin==null||!plugin.Active||!player)return;double value=limit+plugin.Settings.Current.CarryBonus(GameState.LearnedLevel(player));if(Balance.Finite(value)&&value<=float.MaxValue)limit=(float)value;}}
[HarmonyPatch(typeof(Player),nameof(Player.SetLocalPlayer))] internal static class LocalPlayerReady{static void Postfix(Player __instance){Plugin.Instance.Tracker.Reset();GameState.EnsureSkill(__instance);}}
/// <summary>
/// EnsureSkill runs for any player whose skills load, but only the local player resets the tracker.
/// </summary>
[HarmonyPatch(typeof(Skills),nameof(Skills.Load))] internal static class SkillsLoaded{static void Postfix(Skills __instance){var player=__instance.GetComponent<Player>();if(player==Player.m_localPlayer)Plugin.Instance.Tracker.Reset();GameState.EnsureSkill(player);}}
[HarmonyPatch(typeof(SkillsDialog),nameof(SkillsDialog.Setup))] internal static class SkillListReady{static void Prefix(Player player){GameState.EnsureSkill(player);}}
}
