/*
 * Singleton that loads the settings assets from Resources on first access and caches them. Each
 * property formats its name into the Settings folder path and loads the asset while its cached
 * field is null. AllSettings lists the names of the game, visual and weapon sound assets.
 */
using BeastBreaker.Battle.Settings;
using ObsaLio;
using UnityEngine;

public class SettingsManager : SingletonManager<SettingsManager>
{
    /// <summary>
    /// Example: formatting with Game gives Settings/Game.
    /// </summary>
    public const string path = "Settings/{0}";

    private const string gamePath = "Game";
    public GameSettings Game
    {
        get
        {
            // A missing asset loads as null, so the load is tried again on each access.
            if (_Game == null)
            {
                _Game = Resources.Load<GameSettings>(string.Format(path, gamePath));
            }

            return _Game;
        }
    }
    private GameSettings _Game;

    private const string visualPath  = "Visuals";
    public VisualSettings Visuals
    {
        get
        {
            if (_Visuals == null)
            {
                _Visuals = Resources.Load<VisualSettings>(string.Format(path, visualPath));
            }

            return _Visuals;
        }
    }
    private VisualSettings _Visuals;

    private const string weaponSoundPath = "WeaponSounds";
    public WeaponSoundSettings WeaponSoundSettings
    {
        get
        {
            if (_WeaponSoundSettings == null)
            {
                _WeaponSoundSettings = Resources.Load<WeaponSoundSettings>(string.Format(path, weaponSoundPath));
            }

            return _WeaponSoundSettings;
        }
    }
    private WeaponSoundSettings _WeaponSoundSettings;

    private const string toolsPath = "Tools";

    public static string[] AllSettings => new string[]
    {
        gamePath,
        visualPath,
        weaponSoundPath,
    };
}
