// Stand-in for the Jotunn mod library: skill registration into the game's skills, localization tokens, the
// network attributes, and one played server synchronization of the admin-only settings.
using System;using System.Collections.Generic;using System.Linq;using BepInEx.Configuration;using HarmonyLib;using Jotunn.Configs;using Jotunn.Entities;using UnityEngine;
namespace Jotunn{public static class Main{public const string ModGuid="com.jotunn.jotunn";}}
namespace Jotunn.Utils{public enum CompatibilityLevel{EveryoneMustHaveMod}public enum VersionStrictness{Patch}public enum AdminOnlyStrictness{IfOnServer}
public sealed class NetworkCompatibilityAttribute:Attribute{public NetworkCompatibilityAttribute(CompatibilityLevel level,VersionStrictness versionStrictness){}}
public sealed class SynchronizationModeAttribute:Attribute{public SynchronizationModeAttribute(AdminOnlyStrictness strictness){}}}
namespace Jotunn.Configs{public sealed class SkillConfig{public string Identifier{get;set;}public string Name{get;set;}public string Description{get;set;}public float IncreaseStep{get;set;}public Sprite Icon{get;set;}}
public sealed class ConfigurationManagerAttributes{public bool IsAdminOnly;}}
namespace Jotunn.Entities{public sealed class CustomLocalization{readonly Dictionary<string,Dictionary<string,string>> languages=new Dictionary<string,Dictionary<string,string>>();
public void AddTranslation(ref string language,Dictionary<string,string> translations){if(!languages.TryGetValue(language,out var tokens))languages[language]=tokens=new Dictionary<string,string>();foreach(var pair in translations)tokens[pair.Key]=pair.Value;}
public IReadOnlyDictionary<string,string> GetTranslations(string language){return languages.TryGetValue(language,out var tokens)?tokens:new Dictionary<string,string>();}}}
namespace Jotunn.Managers{
/// <summary>
/// A skill's type is a hash of its identifier, the same in every run (None for an empty one). Every Skills gets
/// the registered definitions when it wakes, as the library patches the game.
/// </summary>
public sealed class SkillManager{public static SkillManager Instance{get;}=new SkillManager();readonly Dictionary<string,Skills.SkillDef> skills=new Dictionary<string,Skills.SkillDef>();
SkillManager(){new Harmony(Main.ModGuid).Patch(AccessTools.Method(typeof(Skills),"Awake"),postfix:new HarmonyMethod(typeof(SkillManager),nameof(AddDefinitions)));}
static void AddDefinitions(Skills __instance){foreach(var def in Instance.skills.Values)if(!__instance.m_skills.Contains(def))__instance.m_skills.Add(def);}
public Skills.SkillType AddSkill(SkillConfig config){int hash=0;foreach(char c in config.Identifier??"")hash=hash*31+c;var type=(Skills.SkillType)hash;if(type!=Skills.SkillType.None)skills[config.Identifier]=new Skills.SkillDef{m_skill=type,m_icon=config.Icon,m_increseStep=config.IncreaseStep};return type;}
public Skills.SkillDef GetSkill(string identifier){return skills.TryGetValue(identifier,out var def)?def:null;}}
public sealed class LocalizationManager{public static LocalizationManager Instance{get;}=new LocalizationManager();readonly CustomLocalization localization=new CustomLocalization();public CustomLocalization GetLocalization(){return localization;}}
public sealed class SyncingConfigurationEventArgs:EventArgs{}public sealed class ConfigurationSynchronizationEventArgs:EventArgs{}
public static class SynchronizationManager{public static event EventHandler<SyncingConfigurationEventArgs> OnSyncingConfiguration;public static event EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;
/// <summary>
/// Plays a server's synchronization: values keyed "section/key" are set on the admin-only entries of config.
/// </summary>
public static void Synchronize(ConfigFile config,IDictionary<string,object> values){OnSyncingConfiguration?.Invoke(null,new SyncingConfigurationEventArgs());foreach(var value in values)if(config.Entries.TryGetValue(value.Key,out var entry)&&entry.Description!=null&&entry.Description.Tags.OfType<ConfigurationManagerAttributes>().Any(tag=>tag.IsAdminOnly))entry.BoxedValue=value.Value;OnConfigurationSynchronized?.Invoke(null,new ConfigurationSynchronizationEventArgs());}}
}
