// Stand-in for the UnityEngine engine: objects that can be destroyed, components on game objects, vectors,
// rotations, bodies and a physics step that moves them, as far as the plug-in and its host call them.
using System;using System.Collections.Generic;using System.Reflection;
namespace UnityEngine{
/// <summary>
/// A destroyed object reads as false and equals null, as in the engine.
/// </summary>
public class Object{bool destroyed;public string name{get;set;}
public static implicit operator bool(Object value){return !ReferenceEquals(value,null)&&!value.destroyed;}
public static bool operator==(Object a,Object b){return a?ReferenceEquals(a,b):!b;}public static bool operator!=(Object a,Object b){return !(a==b);}
/// <summary>
/// Destroying a game object destroys its components; each component runs its OnDestroy.
/// </summary>
public static void Destroy(Object target){if(!target)return;target.destroyed=true;if(target is GameObject gameObject)foreach(var component in gameObject.components.ToArray())Destroy(component);else if(target is Component destroyed){destroyed.gameObject.components.Remove(destroyed);destroyed.Run("OnDestroy");}}
}
public sealed class GameObject:Object{internal readonly List<Component> components=new List<Component>();public GameObject(string name=null){this.name=name;}
public T AddComponent<T>()where T:Component,new(){var component=new T{gameObject=this};components.Add(component);component.Run("Awake");return component;}
public T GetComponent<T>()where T:Component{foreach(var component in components)if(component is T found)return found;return null;}
/// <summary>
/// Runs the named method, private too, on each component: the host runs a frame's Update this way.
/// </summary>
public void SendMessage(string methodName){foreach(var component in components.ToArray())component.Run(methodName);}
}
public class Component:Object{public GameObject gameObject{get;internal set;}public T GetComponent<T>()where T:Component{return gameObject.GetComponent<T>();}
internal void Run(string method){GetType().GetMethod(method,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic,null,Type.EmptyTypes,null)?.Invoke(this,null);}
}
public class MonoBehaviour:Component{}
public sealed class Sprite:Object{}
public struct Vector3{public float x,y,z;public Vector3(float x,float y,float z){this.x=x;this.y=y;this.z=z;}
public static Vector3 zero=>new Vector3(0,0,0);public float magnitude=>(float)Math.Sqrt(x*x+y*y+z*z);
public static Vector3 operator+(Vector3 a,Vector3 b){return new Vector3(a.x+b.x,a.y+b.y,a.z+b.z);}public static Vector3 operator-(Vector3 a,Vector3 b){return new Vector3(a.x-b.x,a.y-b.y,a.z-b.z);}public static Vector3 operator*(Vector3 a,float d){return new Vector3(a.x*d,a.y*d,a.z*d);}
}
/// <summary>
/// A unit rotation. Rotating v computes v+w*t+u*t with t=2u*v, u the vector part.
/// </summary>
public struct Quaternion{public float x,y,z,w;public Quaternion(float x,float y,float z,float w){this.x=x;this.y=y;this.z=z;this.w=w;}
public static Quaternion identity=>new Quaternion(0,0,0,1);public static Quaternion Inverse(Quaternion rotation){return new Quaternion(-rotation.x,-rotation.y,-rotation.z,rotation.w);}
public static Vector3 operator*(Quaternion q,Vector3 v){float tx=2*(q.y*v.z-q.z*v.y),ty=2*(q.z*v.x-q.x*v.z),tz=2*(q.x*v.y-q.y*v.x);return new Vector3(v.x+q.w*tx+q.y*tz-q.z*ty,v.y+q.w*ty+q.z*tx-q.x*tz,v.z+q.w*tz+q.x*ty-q.y*tx);}
}
/// <summary>
/// A body without spin: every point of it moves at its linear velocity.
/// </summary>
public sealed class Rigidbody:Component{internal static readonly List<Rigidbody> bodies=new List<Rigidbody>();public Vector3 position,linearVelocity;public Quaternion rotation=Quaternion.identity;public Rigidbody(){bodies.Add(this);}
public Vector3 GetPointVelocity(Vector3 worldPoint){return linearVelocity;}
}
/// <summary>
/// Bodies move here, after the fixed update, by their velocity times the step.
/// </summary>
public static class Physics{public static void Simulate(float step){Rigidbody.bodies.RemoveAll(body=>!body);foreach(var body in Rigidbody.bodies)body.position+=body.linearVelocity*step;}}
}
