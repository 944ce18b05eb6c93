/*
 * Keeps music, sound-effect and location settings as ints saved in PlayerPrefs, each defaulting to
 * 1 on first run. Setters write through at once. Location also raises LocationChanged with true
 * for 1 and false otherwise, but only when the value changes.
 */
using UnityEngine;
using System;

public class Settings : Singleton<Settings>
{
    public Action<bool> LocationChanged;
    private int music;
    private int soundEffects;
    private int location;

    public int Music
    {
        get { return music; }
        set 
        {
            // Music and SoundEffects are written on every assignment, even when the value is
            // unchanged.
            music = value;
            PlayerPrefs.SetInt(SettingsKey.Music.ToString(), value);
        }
    }

    public int SoundEffects
    {
        get { return soundEffects; }
        set 
        {
            soundEffects = value;
            PlayerPrefs.SetInt(SettingsKey.SoundEffects.ToString(), value);
        }
    }

    public int Location
    {
        get { return location; }
        set 
        {
            //to avoid shitty retriggering by from the second loading options scene. can be solved by unloading options scene.
            if (location != value)
            {
                location = value;
                if (LocationChanged != null)
                {
                    LocationChanged(location == 1 ? true : false);
                }
                PlayerPrefs.SetInt(SettingsKey.LocationServices.ToString(), value);
            }
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        if (PlayerPrefs.HasKey(SettingsKey.Music.ToString()))
        {
            music = PlayerPrefs.GetInt(SettingsKey.Music.ToString());
        }
        else
        {
            PlayerPrefs.SetInt(SettingsKey.Music.ToString(), 1);
            music = 1;
        }

         if (PlayerPrefs.HasKey(SettingsKey.SoundEffects.ToString()))
        {
            soundEffects = PlayerPrefs.GetInt(SettingsKey.SoundEffects.ToString());
        }
        else
        {
            PlayerPrefs.SetInt(SettingsKey.SoundEffects.ToString(), 1);
            soundEffects = 1;
        }

         if (PlayerPrefs.HasKey(SettingsKey.LocationServices.ToString()))
         {
             // Loading goes through the Location setter. A stored 1 differs from the field's
             // initial 0 and fires LocationChanged during Awake, while a stored 0 fires nothing.
             // The first-run branch sets the field directly and fires nothing.
             Location = PlayerPrefs.GetInt(SettingsKey.LocationServices.ToString());
         }
         else
         {
             PlayerPrefs.SetInt(SettingsKey.LocationServices.ToString(), 1);
             location = 1;
         }
         
    }
}
