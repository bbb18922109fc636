// Stands in for the AppsFlyer attribution SDK: each call writes one log line and does nothing else.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static void setIsDebug(bool isDebug)
    {
        Debug.Log("AppsFlyer: debug " + isDebug);
    }

    public static void setAppID(string appId)
    {
        Debug.Log("AppsFlyer: app id " + appId);
    }

    public static void init(string devKey)
    {
        Debug.Log("AppsFlyer: init");
    }

    public static void loadConversionData(string callbackObject)
    {
        Debug.Log("AppsFlyer: conversion data to " + callbackObject);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer: event " + eventName);
    }
}
