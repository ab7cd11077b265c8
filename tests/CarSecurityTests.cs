/*
 * Runs the built car script end to end through the console host. Each test writes a list of player
 * commands, feeds them to Program.Main as standard input together with a game folder, and then
 * checks the printed text. Native calls print as NAME(args) lines, and 'show' prints each car's
 * state, so the assertions match those lines. A test uses either the build's out folder with its
 * shipped settings, or a fresh temporary folder that holds a copy of the script DLL and settings
 * text derived from the shipped file. Time moves only on 'wait' commands, which really sleep.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using ScriptHookDotNet;
using Xunit;

// Each test types commands into the stand-in host, which loads the built script from a game folder.
public class CarSecurityTests
{
	/// <summary>
	/// The build's game folder, found one level up from this source file's folder; Ini holds its
	/// shipped settings text, which the tests edit.
	/// </summary>
	private static readonly string Out = Path.GetFullPath(Path.Combine(Here(), "..", "out"));
	private static readonly string Ini = File.ReadAllText(Path.Combine(Out, "scripts", "CarSecurity.ini"));
	private const string NotValid = "This script is stolen, or configuration file is missing/broken";

	/// <summary>
	/// CallerFilePath fills in this source file's path at compile time, so Out does not depend on
	/// the test run's working directory.
	/// </summary>
	private static string Here([CallerFilePath] string file = "")
	{
		return Path.GetDirectoryName(file);
	}

	// A game folder holding the built script and this settings file (none when null).
	private static string Game(string ini)
	{
		// A new random folder on every call, so each test reads only its own settings file.
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(dir, "scripts"));
		File.Copy(Path.Combine(Out, "scripts", "CarSecurity.net.dll"), Path.Combine(dir, "scripts", "CarSecurity.net.dll"));
		if (ini != null) File.WriteAllText(Path.Combine(dir, "scripts", "CarSecurity.ini"), ini);
		return dir;
	}

	/// <summary>
	/// Main reads until standard input ends, so the last command ends the run. Main also runs on
	/// this thread, which makes it the script thread for native calls. Carriage returns are dropped
	/// so expected texts can use \n alone.
	/// </summary>
	private static string Play(string game, params string[] commands)
	{
		var output = new StringWriter();
		Console.SetIn(new StringReader(string.Join("\n", commands)));
		Console.SetOut(output);
		Program.Main(new[] { game });
		return output.ToString().Replace("\r", "");
	}

	/// <summary>
	/// Takes the car's last 'show' line, so a test with several 'show' commands checks the final
	/// state.
	/// </summary>
	private static string Show(string output, string car)
	{
		string[] lines = output.Split('\n');
		return Array.FindLast(lines, l => l.StartsWith(car + " at ")).Trim();
	}

	/// <summary>
	/// No car exists, so SaveCar has nothing near or used to save; the message proves that the key
	/// was bound from the shipped settings.
	/// </summary>
	[Fact]
	public void Starts_with_the_shipped_settings_and_its_SaveCar_key_answers()
	{
		string output = Play(Out, "key Z");
		Assert.Contains("# Script started", output);
		Assert.DoesNotContain(NotValid, output);
		Assert.Contains("There is no used, nor nearly car to be saved as your car", output);
	}

	/// <summary>
	/// Both cases leave Settings empty: null writes no file, and the second text has no section and
	/// no line with '='. With no key bound, the car keeps the state the host gave it: hotwire True
	/// and no blip.
	/// </summary>
	[Theory]
	[InlineData(null)]
	[InlineData("//\n/////// CAR SECURITY SCRIPT BY DALLENO ///////\n//\n")]
	public void Without_a_valid_settings_file_shows_the_message_and_binds_no_key(string ini)
	{
		string output = Play(Game(ini), "car Start 0 0 0", "drive Start", "key Z", "key N", "key shift+N", "wait 1000", "show");
		Assert.Contains(NotValid, output);
		Assert.DoesNotContain("PRINT_STRING", output);
		Assert.Equal("Start at (0, 0, 0), doors None, hotwire True, blip none", Show(output, "Start"));
	}

	/// <summary>
	/// The player stands at the origin, so Near at 2 m is inside the host's 5 m would-enter radius
	/// and Far at 30 m is not. Saving Far afterwards removes Near's blip but leaves its hotwire
	/// False.
	/// </summary>
	[Fact]
	public void Saves_the_near_car_then_the_current_one_releasing_the_first()
	{
		string output = Play(Out, "car Near 2 0 0", "car Far 30 0 0", "key Z", "show", "key N", "drive Far", "key Z", "show");
		Assert.Contains("Near car saved as your car.", output);
		Assert.Contains("Near at (2, 0, 0), doors None, hotwire False, blip Yellow scale 1 OnlyMap 'Your car'", output);
		Assert.Contains("Current car saved as your car.", output);
		Assert.Equal("Near at (2, 0, 0), doors None, hotwire False, blip none", Show(output, "Near"));
		Assert.Equal("Far at (30, 0, 0), doors None, hotwire True, blip Yellow scale 1 OnlyMap 'Your car'", Show(output, "Far"));
	}

	/// <summary>
	/// Once the car is released, the second shift+Z finds no owned car.
	/// </summary>
	[Fact]
	public void Releases_the_saved_car()
	{
		string output = Play(Out, "car Gone 0 0 0", "drive Gone", "key Z", "key shift+Z", "show", "key shift+Z");
		Assert.Contains("SET_CAR_AS_MISSION_CAR(Gone, False)", output);
		Assert.Contains("Car is no more owned", output);
		Assert.Equal("Gone at (0, 0, 0), doors None, hotwire True, blip none", Show(output, "Gone"));
		Assert.Contains("There is no owned car", output);
	}

	/// <summary>
	/// goto leaves the car at the origin and puts the player 40 m away, which is still in remote
	/// range with the shipped settings.
	/// </summary>
	[Fact]
	public void Locks_the_car_by_remote()
	{
		string output = Play(Out, "car Lock 0 0 0", "drive Lock", "key Z", "goto 40 0 0", "key N", "show");
		Assert.Contains("Car Locked", output);
		Assert.DoesNotContain("Error: Sound", output);
		Assert.Contains("SET_VEH_INDICATORLIGHTS(Lock, True)\nSET_VEH_INDICATORLIGHTS(Lock, False)\nSET_VEH_ALARM(Lock, True)", output);
		Assert.Equal("Lock at (0, 0, 0), doors LockedNoPlayer, hotwire True, blip Blue scale 1 OnlyMap 'Your car'", Show(output, "Lock"));
	}

	/// <summary>
	/// RemoteRange=50 goes in as the first line of [MAIN]. Settings keeps the last value read for a
	/// name, so a later RemoteRange line in that section would override it. At 60 m neither lock
	/// nor panic acts.
	/// </summary>
	[Fact]
	public void Out_of_remote_range_nothing_happens()
	{
		string output = Play(Game(Ini.Replace("[MAIN]", "[MAIN]\nRemoteRange=50")), "car Range 0 0 0", "drive Range", "key Z", "goto 60 0 0", "key N", "key shift+N", "show");
		Assert.DoesNotContain("Car Locked", output);
		Assert.DoesNotContain("Panic", output);
		Assert.Equal("Range at (0, 0, 0), doors None, hotwire True, blip Yellow scale 1 OnlyMap 'Your car'", Show(output, "Range"));
	}

	/// <summary>
	/// leave puts the player where the car is. The first N locks and the second unlocks, and the
	/// checks look only at the text after 'Car Unlocked'.
	/// </summary>
	[Fact]
	public void Unlocks_the_car_by_remote()
	{
		string output = Play(Out, "car Open 0 0 0", "drive Open", "key Z", "leave", "key N", "key N", "show");
		string unlock = output.Substring(output.IndexOf("Car Unlocked"));
		Assert.Contains("FORCE_CAR_LIGHTS(Open, 2)\nSET_VEH_INTERIORLIGHT(Open, True)", unlock);
		Assert.Contains("SET_VEH_INDICATORLIGHTS(Open, True)\nSET_VEH_INDICATORLIGHTS(Open, False)\nSET_VEH_INDICATORLIGHTS(Open, True)\nSET_VEH_INDICATORLIGHTS(Open, False)", unlock);
		Assert.Equal("Open at (0, 0, 0), doors None, hotwire True, blip Green scale 1 OnlyMap 'Your car'", Show(output, "Open"));
	}

	/// <summary>
	/// The lights-off calls must print after the 'show' line, that is, after the first 3000 ms and
	/// by 5500 ms. If they never print, IndexOf gives -1 and the check fails.
	/// </summary>
	[Fact]
	public void Lights_go_off_after_LightsAtUnlock_Time()
	{
		string output = Play(Out, "car Lit 0 0 0", "drive Lit", "key Z", "leave", "key N", "key N", "wait 3000", "show", "wait 2500");
		int off = output.IndexOf("FORCE_CAR_LIGHTS(Lit, 0)\nSET_VEH_INTERIORLIGHT(Lit, False)");
		Assert.True(off > output.IndexOf("Lit at "), output);
		Assert.DoesNotContain("Error:", output);
	}

	/// <summary>
	/// Panic leaves the lock state alone: the N that follows still locks the car.
	/// </summary>
	[Fact]
	public void Panic_alarm_leaves_the_lock_state()
	{
		string output = Play(Out, "car Panic 0 0 0", "drive Panic", "key Z", "leave", "key shift+N", "key N", "show");
		Assert.Contains("Panic Mode Activated", output);
		Assert.Contains("SET_VEH_ALARM(Panic, True)\nTRIGGER_VEH_ALARM(Panic, True)\nFLASH_BLIP(Panic, True)", output);
		Assert.Contains("Car Locked", output);
		Assert.Contains("doors LockedNoPlayer", Show(output, "Panic"));
	}

	/// <summary>
	/// The first Z comes before any Tick has run with the player in the car, and at 100 m the car
	/// is outside the 5 m radius, so nothing is saved. The 1000 ms wait lets ticks pass while the
	/// player drives, so the second Z saves it as the last used car.
	/// </summary>
	[Fact]
	public void Remembers_the_last_used_car_once_a_tick_has_passed()
	{
		string output = Play(Out, "car Last 0 0 0", "drive Last", "goto 100 0 0", "key Z", "drive Last", "wait 1000", "goto 100 0 0", "key Z", "show");
		Assert.Contains("There is no used, nor nearly car to be saved as your car", output);
		Assert.Contains("Last used car saved as your car.", output);
		Assert.Contains("blip Yellow", Show(output, "Last"));
	}

	/// <summary>
	/// The replacements act only if the shipped file holds exactly 'SaveCar=Z' and
	/// 'ShowMessages=True'.
	/// </summary>
	[Fact]
	public void Settings_change_the_key_and_silence_the_messages()
	{
		string ini = Ini.Replace("SaveCar=Z", "SaveCar=K").Replace("ShowMessages=True", "ShowMessages=False");
		string output = Play(Game(ini), "car Set 0 0 0", "drive Set", "key Z", "show", "key K", "show");
		Assert.Contains("Set at (0, 0, 0), doors None, hotwire True, blip none", output);
		Assert.Equal("Set at (0, 0, 0), doors None, hotwire True, blip Yellow scale 1 OnlyMap 'Your car'", Show(output, "Set"));
		Assert.DoesNotContain("PRINT_STRING", output);
	}
}
