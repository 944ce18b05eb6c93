// The engine's part that scenes would play, which are not here: objects made and wired as a
// scene holds them, each still asleep until it is woken, so that its fields are set first.
using System;
using System.Linq;
using StandIn;
using UnityEngine;

public static class Host
{
    public static T Make<T>(string name = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    public static void Wake(params Component[] components)
    {
        foreach (var c in components) c.gameObject.SetActive(true);
    }

    public static UILabel Label(string name = "Label")
    {
        return new GameObject(name, typeof(UILabel)).GetComponent<UILabel>();
    }

    public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var go = Engine.IsPrefab(parent) ? Engine.Prefab(name) : new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>A label, object or input for each empty widget field, as the scene wires them.</summary>
    public static T Fill<T>(T component) where T : Component
    {
        foreach (var field in typeof(T).GetFields())
        {
            if (field.GetValue(component) != null) continue;
            if (field.FieldType == typeof(UILabel)) field.SetValue(component, Label(field.Name));
            else if (field.FieldType == typeof(GameObject)) field.SetValue(component, new GameObject(field.Name));
            else if (field.FieldType == typeof(UIInput)) field.SetValue(component, new GameObject(field.Name, typeof(UIInput)).GetComponent<UIInput>());
            else if (field.FieldType == typeof(UILabel[])) field.SetValue(component, Enumerable.Range(0, 10).Select(i => Label(field.Name + i)).ToArray());
        }
        return component;
    }

    /// <summary>A tween's end calls the method the scene names.</summary>
    public static void OnFinished(UITweener tween, string method)
    {
        tween.eventReceiver = tween.gameObject;
        tween.callWhenFinished = method;
    }

    /// <summary>A level's CameraManager with its three cameras; its Awake readies the level's singletons.</summary>
    public static CameraManager Cameras()
    {
        var cameras = Make<CameraManager>();
        cameras.InitCamera = new GameObject("InitCamera", typeof(Camera)).GetComponent<Camera>();
        cameras.GameCamera = new GameObject("GameCamera", typeof(Camera)).GetComponent<Camera>();
        cameras.EndCamera = new GameObject("EndCamera", typeof(Camera)).GetComponent<Camera>();
        Wake(cameras);
        return cameras;
    }
}
