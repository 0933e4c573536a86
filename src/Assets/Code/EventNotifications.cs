/*
 * Keeps one state per notification type as JSON in PlayerPrefs, under a key made of a fixed prefix
 * and the enum name, so Get and Save for the same type share one entry. Texts are looked up in the
 * localization by keys built from the lowercased type name.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Уведомления о событиях: состояние каждого типа хранится в PlayerPrefs, тексты — в локализации.
/// </summary>
public static class EventNotifications
{
    private const string PrefsKey = "EventNotification_";
    private static readonly TimeSpan CoolDown = TimeSpan.FromDays(1);

    public static EventNotification Get(EventNotificationType type)
    {
        var json = PlayerPrefs.GetString(PrefsKey + type, string.Empty);
        // A missing or empty entry gives a fresh state with IsSended false and SendTime 0, so a
        // type never saved is never in cool-down.
        return string.IsNullOrEmpty(json) ? new EventNotification() : JsonConvert.DeserializeObject<EventNotification>(json);
    }

    public static TimeSpan GetCoolDown(EventNotificationType type)
    {
        // Every type gets the same one-day cool-down; the argument does not change the result.
        return CoolDown;
    }

    public static void Save(EventNotification notif, EventNotificationType type)
    {
        PlayerPrefs.SetString(PrefsKey + type, JsonConvert.SerializeObject(notif));
    }

    public static string GetTitle(EventNotificationType type)
    {
        // For FoodChest the key is "push_event_foodchest_title"; GetDesc builds the matching key
        // ending in "_desc".
        return GameLocalization.Localize("push_event_" + type.ToString().ToLower() + "_title");
    }

    public static string GetDesc(EventNotificationType type)
    {
        return GameLocalization.Localize("push_event_" + type.ToString().ToLower() + "_desc");
    }
}
