// Stand-in for the BepInEx plug-in loader: the plug-in attributes and base class, configuration kept in memory,
// and a log written to standard output.
using System;using System.Collections.Generic;using BepInEx.Configuration;using UnityEngine;
namespace BepInEx{
/// <summary>
/// Keeps only the name; the BepInEx attribute also keeps the GUID and Version.
/// </summary>
public sealed class BepInPlugin:Attribute{public string Name{get;}public BepInPlugin(string GUID,string Name,string Version){this.Name=Name;}}
public sealed class BepInDependency:Attribute{public BepInDependency(string DependencyGUID,string MinimumDependencyVersion){}}
public abstract class BaseUnityPlugin:MonoBehaviour{public ConfigFile Config{get;}=new ConfigFile();public ManualLogSource Logger{get;}
protected BaseUnityPlugin(){Logger=new ManualLogSource(((BepInPlugin)Attribute.GetCustomAttribute(GetType(),typeof(BepInPlugin))).Name);}}
public sealed class ManualLogSource{readonly string sourceName;public ManualLogSource(string sourceName){this.sourceName=sourceName;}
public void LogInfo(object data){Log("Info   ",data);}public void LogWarning(object data){Log("Warning",data);}void Log(string level,object data){Console.WriteLine("["+level+":"+sourceName+"] "+data);}}
}
namespace BepInEx.Configuration{
/// <summary>
/// Entries are keyed "section/key"; binding a bound key again returns its entry.
/// </summary>
public sealed class ConfigFile{internal readonly Dictionary<string,ConfigEntryBase> Entries=new Dictionary<string,ConfigEntryBase>();public event EventHandler<SettingChangedEventArgs> SettingChanged;
public ConfigEntry<T> Bind<T>(string section,string key,T defaultValue,ConfigDescription configDescription=null){string id=section+"/"+key;if(!Entries.TryGetValue(id,out var entry))Entries[id]=entry=new ConfigEntry<T>(this,defaultValue,configDescription);return (ConfigEntry<T>)entry;}
internal void OnSettingChanged(){SettingChanged?.Invoke(this,new SettingChangedEventArgs());}}
public abstract class ConfigEntryBase{public ConfigFile ConfigFile{get;}public ConfigDescription Description{get;}protected ConfigEntryBase(ConfigFile file,ConfigDescription description){ConfigFile=file;Description=description;}public abstract object BoxedValue{get;set;}}
public sealed class ConfigEntry<T>:ConfigEntryBase{T value;internal ConfigEntry(ConfigFile file,T value,ConfigDescription description):base(file,description){this.value=value;}
public T Value{get{return value;}set{if(Equals(this.value,value))return;this.value=value;ConfigFile.OnSettingChanged();}}
public override object BoxedValue{get{return value;}set{Value=(T)Convert.ChangeType(value,typeof(T));}}}
/// <summary>
/// The description text and acceptable values are dropped, so values are never clamped as BepInEx
/// would clamp them.
/// </summary>
public sealed class ConfigDescription{public object[] Tags{get;}public ConfigDescription(string description,AcceptableValueBase acceptableValues=null,params object[] tags){Tags=tags;}}
public abstract class AcceptableValueBase{}
/// <summary>
/// Carries no changed setting, unlike the BepInEx class, which has a ChangedSetting property.
/// </summary>
public sealed class SettingChangedEventArgs:EventArgs{}
}
