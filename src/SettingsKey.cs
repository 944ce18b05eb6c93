/// <summary>
/// Three settings: Music is 0, SoundEffects 1 and LocationServices 2.
/// </summary>
public enum SettingsKey
{
    Music,
    SoundEffects,
    LocationServices
}
