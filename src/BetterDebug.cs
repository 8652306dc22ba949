/*
 * Static Log, LogWarning and LogError calls that take a category and a message, next to a static
 * set of category names that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class BetterDebug : MonoBehaviour
{
    private static HashSet<string> activeCategories = new HashSet<string>() {
    };
    
    public static void Log(string category, string message) {}
    public static void LogWarning(string category, string message){}
    public static void LogError(string category, string message){}
}
