/*
 * Holds six on/off display and sound options as ints, 1 meaning on, stored in a per-user registry
 * key. The constructor turns every option on and registers itself for GetInstance; Load reads the
 * key and Save writes all six back.
 */
using System;
using Microsoft.Win32;

namespace UniverseConquest2 {
class Settings
{
	public int showPlanetInfo,
				showRaports,
				showFleetDest,
				soundEnabled,
				backgroundMusicEnabled,
				buttonSounds;
	static Settings instance;

	public static Settings GetInstance()
	{
		return instance;
	}

	public Settings()
	{
		showFleetDest = 1;
		showRaports = 1;
		showPlanetInfo = 1;
		soundEnabled = 1;
		backgroundMusicEnabled = 1;
		buttonSounds = 1;
		instance = this;
	}

	/// <summary>
	/// A missing key leaves r null, and a missing value casts null to int; either one throws. The
	/// catch then rewrites the key with every option set to 1, while the fields keep whatever was
	/// read before the failure.
	/// </summary>
	public void Load()
	{
		RegistryKey r = null;
		try {
			r = Registry.CurrentUser.OpenSubKey(@"Software\SellaVex\UC2");
			showFleetDest = (int)r.GetValue("showFleetDest");
			showRaports = (int)r.GetValue("showRaports");
			showPlanetInfo = (int)r.GetValue("showPlanetInfo");
			soundEnabled = (int)r.GetValue("soundEnabled");
			backgroundMusicEnabled = (int)r.GetValue("backgroundMusicEnabled");
			buttonSounds = (int)r.GetValue("buttonSounds");
			r.Close();
		}
		catch (Exception) {
			if (r != null)
				r.Close();
			r = Registry.CurrentUser.CreateSubKey(@"Software\SellaVex\UC2");
			r.SetValue("showFleetDest", 1);
			r.SetValue("showRaports", 1);
			r.SetValue("showPlanetInfo", 1);
			r.SetValue("buttonSounds", 1);
			r.SetValue("backgroundMusicEnabled", 1);
			r.SetValue("soundEnabled", 1);
			r.Close();
		}
	}

	public void Save()
	{
		RegistryKey r = Registry.CurrentUser.CreateSubKey(@"Software\SellaVex\UC2");
		r.SetValue("showFleetDest", showFleetDest);
		r.SetValue("showRaports", showRaports);
		r.SetValue("showPlanetInfo", showPlanetInfo);
		r.SetValue("buttonSounds", buttonSounds);
		r.SetValue("backgroundMusicEnabled", backgroundMusicEnabled);
		r.SetValue("soundEnabled", soundEnabled);
		r.Close();
	}
}
}
