/*
 * Exposes nine static read-only string properties with no backing fields or setters, so every read
 * runs its getter and no state is kept between reads.
 */
using UnityEngine;

public class ShareApp
{ 
    /// <summary>
    /// Each getter returns a fixed value, so these properties can be read in any order and at any
    /// time without setup.
    /// </summary>
    public static string Facebook
    {
        get
        {
            return "";
        }
    }
    public static string Messenger
    {
        get
        {
            return "";
        }
    }
    public static string Twitter
    {
        get
        {
            return "";
        }
    }
    public static string Line
    {
        get
        {
            return "";
        }
    }
    public static string Instagram
    {
        get
        {
            return "";
        }
    }
    public static string Weibo
    {
        get
        {
            return "";
        }
    }
    public static string Gmail
    {
        get
        {
            return "";
        }
    }
    public static string Mail
    {
        get
        {
            return "";
        }
    }
    public static string Whatsapp
    {
        get
        {
            return "";
        }
    }
}
