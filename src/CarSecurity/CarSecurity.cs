/*
 * Runs a remote car-security feature as a game script: the player marks one vehicle as their own,
 * then locks, unlocks or sets off its alarm from a distance with bound keys. The constructor reads
 * settings and binds keys only if the first three lines of CarSecurity.ini match the fixed banner
 * strings; otherwise it returns and nothing else runs. The blip attached to the owned car is the
 * sole record of ownership. Handlers share the Armed flag and an unlock-light deadline, which the
 * one-second tick checks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Media;
using GTA;
using GTA.Native;

using car_security.Properties;

namespace CarSecurity
{
	public class CarSecurity : Script
	{
		private string notValidStr = "This script is stolen, or configuration file is missing/broken";
		private string post_str = " - Car Security script by dalleno";
		private string err_str = "Error: ";
		private string svd_as_own_str = " car saved as your car.";
		
		/// <summary>
		/// Holds the first three lines of CarSecurity.ini; entries stay null when the file can't be
		/// opened or is shorter, and the banner comparison then fails.
		/// </summary>
		private string[] SecLines = new string[3];
		private string fchk_ln1 = "/////////////////////////////////////////////", fchk_ln2 = "/////// CAR SECURITY SCRIPT BY DALLENO ///////";
		
		private string wav;
		
		private bool beep, ShowMessages;
		private float DistanceToLock;
		
		private int UnlockBlinkTime, UnlockBlinkPauseTime, LockBlinkTime;
		private bool LightsAtUnlock, InteriorLightAtUnlock;
		private int LightsOnTime;
		/// <summary>
		/// True from an unlock that switched lights on until the tick passes LightsOffTime and
		/// switches them off again.
		/// </summary>
		private bool LightsCurrentOn;
		private DateTime LightsOffTime;
		
		/// <summary>
		/// Toggled only by RemoteLock; false means the next remote press locks, true means it
		/// unlocks.
		/// </summary>
		private bool Armed;
		private Blip SavedVehicleBlip;
		private Vehicle LastVehicle;
		private Vehicle CloseVehicle;
		
		public CarSecurity()
		{
			Game.Console.Print("# Script started" + post_str);
			Game.Console.Print("# Version: " + Assembly.GetExecutingAssembly().GetName().Version + post_str);
			// A read failure is only reported here; the banner check below then stops setup.
			try
			{
				StreamReader SecurityFile = new StreamReader(Game.InstallFolder + "\\scripts\\CarSecurity.ini");
				
				for (int i = 0; i < 3; i++)
				{
					SecLines[i] = SecurityFile.ReadLine();
				}
				SecurityFile.Close();
			}
			catch (Exception ex)
			{
				Game.DisplayText(notValidStr + post_str, 3000);
			}
			
			if (SecLines[0] != fchk_ln1 || SecLines[1] != fchk_ln2 || SecLines[2] != fchk_ln1)
			{
				// With a bad or missing file the constructor returns before Interval, Tick and key
				// bindings are set, so the script never reacts to input.
				Wait(5000);
				Game.DisplayText(notValidStr + post_str, 10000);
				Game.Console.Print(notValidStr + post_str);
				return;
			}
			
			ShowMessages = Settings.GetValueBool("ShowMessages", "MAIN", true);
			// Defaults to float.MaxValue, so without a RemoteRange entry the remote works at any
			// distance.
			DistanceToLock = Settings.GetValueFloat("RemoteRange", "MAIN", float.MaxValue);
			beep = Settings.GetValueBool("BeepSound","MAIN",true);
			
			Armed = false;
			SavedVehicleBlip = null;
			LastVehicle = null;
			
			UnlockBlinkTime = Settings.GetValueInteger("UnlockBlink_Time", "LIGHTS", 300);
			UnlockBlinkPauseTime = Settings.GetValueInteger("UnlockBlink_Pause_Time", "LIGHTS", 200);
			LockBlinkTime = Settings.GetValueInteger("LockBlink_Time", "LIGHTS", 1000);
			
			InteriorLightAtUnlock = Settings.GetValueBool("InteriorLightAtUnlock", "LIGHTS", true);
			LightsAtUnlock = Settings.GetValueBool("LightsAtUnlock", "LIGHTS", true);
			LightsOnTime = Settings.GetValueInteger("LightsAtUnlock_Time", "LIGHTS", 5000);
			
			Interval = 1000;
			
			Tick += new EventHandler(CarSecurity_Tick);
			
			// The same key serves two actions: the overload with the extra (true, false, false)
			// flags picks the second, so save versus unset and lock versus panic are told apart by
			// those flags.
			BindKey(Settings.GetValueKey("SaveCar", "KEYS", Keys.Z), new KeyPressDelegate(SetCar));
			
			BindKey(Settings.GetValueKey("SaveCar", "KEYS", Keys.Z), true, false, false, new KeyPressDelegate(UnsetCar));
			
			BindKey(Settings.GetValueKey("LockKey", "KEYS", Keys.N), new KeyPressDelegate(RemoteLock));
			
			BindKey(Settings.GetValueKey("LockKey", "KEYS", Keys.N), true, false, false, new KeyPressDelegate(InstantAlarm));
		}
		
		/// <summary>
		/// Reads the owned car back from its blip, so a null blip means no owned car and every
		/// handler checks the blip first.
		/// </summary>
		private Vehicle SavedVehicle
		{
			get
			{
				if (SavedVehicleBlip != null)
				{
					return (Vehicle)SavedVehicleBlip.GetAttachedItem();
				}
				else { return null; }
			}
		}
		
		private Vehicle CurrentVehicle
		{
			get
			{
				if (Player.Character.isInVehicle())
				{
					return Player.Character.CurrentVehicle;
				}
				else { return null; }
			}
		}
		
		/// <summary>
		/// Always shown, even when ShowMessages is off, unlike Message.
		/// </summary>
		private void ErrorMsg(string msg, int time = 3000)
		{
			Game.DisplayText(err_str+msg+post_str, time);
		}
		
		private void Message (string msg, int time = 3000)
		{
			try
			{
				if (ShowMessages)
				{
					Function.Call("PRINT_STRING_WITH_LITERAL_STRING_NOW", new Parameter[]{ "STRING", msg, time, 1});
				}
			}
			catch (Exception ex)
			{
				ErrorMsg("Message");
			}
		}
		
		/// <summary>
		/// Maps "door", "open" or "close" to an embedded wave resource and plays it without
		/// blocking; any failure, such as a missing stream, is reported as a sound error.
		/// </summary>
		private void PlaySound (string sound)
		{
			try
			{
				switch (sound)
				{
					case "door":
						wav = "cardoor_lock_l";
						break;
					case "open":
						wav = "open_beep";
						break;
					case "close":
						wav = "close_beep";
						break;
				}
				SoundPlayer player = new SoundPlayer(Resources.ResourceManager.GetStream(wav));
				player.Play();
			}
			catch (Exception ex)
			{
				ErrorMsg("Sound");
			}
		}
		
		/// <summary>
		/// Flags the car as a mission car and attaches a yellow map-only blip; storing that blip is
		/// what makes the car count as owned.
		/// </summary>
		private void MakeVehMine(Vehicle veh, string msg_pre)
		{
			Function.Call("SET_CAR_AS_MISSION_CAR", new Parameter[] { veh, true });
			SavedVehicleBlip = veh.AttachBlip();
			SavedVehicleBlip.Icon = BlipIcon.Car;
			SavedVehicleBlip.Color = BlipColor.Yellow;
			SavedVehicleBlip.Display = BlipDisplay.OnlyMap;
			SavedVehicleBlip.Name = "Your car";
			Message(msg_pre+svd_as_own_str, 3000);
		}
		
		private void SetCar() //Saving vehicle
		{
			try
			{
				// Any previously owned car is released first (mission flag cleared, doors
				// unlocked, blip deleted, disarmed) so only one car is owned at a time.
				if (SavedVehicle != null)
				{
					Function.Call("SET_CAR_AS_MISSION_CAR", new Parameter[] { SavedVehicle, false });
					SavedVehicle.DoorLock = DoorLock.None;
					SavedVehicleBlip.Delete();
					SavedVehicleBlip = null;
					Armed = false;
				}
				
				// Candidates are tried in order: the car the player drives, the car they would
				// enter if its driver seat is free, then the last car seen by the tick if its
				// driver seat is free.
				if (Player.Character.isInVehicle() && Player == CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver))
				{
					MakeVehMine(CurrentVehicle, "Current");
				}
				else
				{
					Pointer pointer = typeof(Vehicle);
					// The native writes the vehicle into the pointer, which is then cast back to a
					// Vehicle.
					Function.Call("GET_VEHICLE_PLAYER_WOULD_ENTER", new Parameter[]{Player, pointer});
					CloseVehicle = (Vehicle)pointer;
					if (CloseVehicle != null && CloseVehicle.isSeatFree(VehicleSeat.Driver))
					{
						MakeVehMine(CloseVehicle, "Near");
						// A nearby car needs no hotwiring and starts unlocked, so the player can
						// get in at once.
						CloseVehicle.NeedsToBeHotwired = false;
						CloseVehicle.DoorLock = DoorLock.None;
					}
					else if (LastVehicle != null && LastVehicle.isSeatFree(VehicleSeat.Driver))
					{
						MakeVehMine(LastVehicle, "Last used"); 
					}
					else
					{
						Message("There is no used, nor nearly car to be saved as your car");
					}
				}
			}
			catch (Exception ex)
			{
				ErrorMsg("Car Saving");
			}
		}
		
		private void UnsetCar() // Removing car
		{
			try
			{
				if (SavedVehicle != null)
				{
					// Unlike the release in SetCar, this also switches off forced lights,
					// indicators and the alarm before the blip is deleted.
					Function.Call("SET_CAR_AS_MISSION_CAR", new Parameter[] { SavedVehicle, false });
					SavedVehicle.DoorLock = DoorLock.None;
					Function.Call("FORCE_CAR_LIGHTS", new Parameter[] {SavedVehicle, 0});
					Function.Call("SET_VEH_INDICATORLIGHTS", new Parameter[] {SavedVehicle, false});
					Function.Call("SET_VEH_ALARM", new Parameter[] { SavedVehicle, false });
					Armed = false;
					SavedVehicleBlip.Delete();
					SavedVehicleBlip = null;
					Message("Car is no more owned", 3000);
				}
				else
				{
					Message("There is no owned car", 3000);
				}
			}
			catch (Exception ex)
			{
				ErrorMsg("Car Removing");
			}
		}
		
		private void RemoteLock() // Remote control
		{
			try
			{
				if (SavedVehicleBlip != null)
				{
					
					// Needs the car strictly closer than DistanceToLock and still alive; otherwise
					// the press does nothing.
					if (Player.Character.Position.DistanceTo(SavedVehicle.Position) < DistanceToLock && SavedVehicle.isAlive)
					{
						if (!Armed) // ARM
						{
							Message("Car Locked", 2000);
							Function.Call("FLASH_BLIP", new Parameter[] {SavedVehicleBlip, false});
							// Clears any panic flashing and alarm first, then re-enables the alarm
							// only after the indicator blink, which lasts LockBlinkTime (1000 ms
							// by default).
							Function.Call("SET_VEH_ALARM", new Parameter[] { SavedVehicle, false });
							
							SavedVehicleBlip.Color = BlipColor.Blue;
							// The blip is enlarged to 2 while the sequence runs and set back to 1
							// at its end.
							SavedVehicleBlip.Scale = 2;
							SavedVehicle.DoorLock = DoorLock.LockedNoPlayer;
							
							switch (beep)
							{
								case false:
									PlaySound("door");
									break;
								case true:
									PlaySound("close");
									break;
							}
							
							Function.Call("SET_VEH_INDICATORLIGHTS", new Parameter[] {SavedVehicle, true});
							
							Wait(LockBlinkTime);
							
							Function.Call("SET_VEH_INDICATORLIGHTS", new Parameter[] {SavedVehicle, false});
							Function.Call("SET_VEH_ALARM", new Parameter[] { SavedVehicle, true });
							
							Armed = !Armed;
							
							SavedVehicleBlip.Scale = 1;
						}
						else if (Armed) // DISARM
						{
							Message("Car Unlocked", 2000);
							Function.Call("FLASH_BLIP", new Parameter[] {SavedVehicleBlip, false});
							Function.Call("SET_VEH_ALARM", new Parameter[] { SavedVehicle, false });
							
							SavedVehicleBlip.Color = BlipColor.Green;
							SavedVehicleBlip.Scale = 2;
							SavedVehicle.DoorLock = DoorLock.None;
							
							// Each unlock sets the time the tick switches the lights off, so the
							// countdown starts from this unlock.
							if (LightsAtUnlock || InteriorLightAtUnlock)
							{
								SwitchHeadLight(true);
								SwitchIntLight(true);
								
								LightsOffTime = DateTime.UtcNow.AddMilliseconds(LightsOnTime);
								LightsCurrentOn = true;
							}
							
							switch(beep)
							{
								case false:
									PlaySound("door");
									break;
								case true:
									PlaySound("open");
									break;
							}
							
							// Two blinks: with defaults 300 ms on, 200 ms off, 300 ms on, 800 ms
							// in total.
							Function.Call("SET_VEH_INDICATORLIGHTS", new Parameter[] {SavedVehicle, true});
							
							Wait(UnlockBlinkTime);
							
							Function.Call("SET_VEH_INDICATORLIGHTS", new Parameter[] {SavedVehicle, false});
							
							Wait(UnlockBlinkPauseTime);
							
							Function.Call("SET_VEH_INDICATORLIGHTS", new Parameter[] {SavedVehicle, true});
							
							Wait(UnlockBlinkTime);
							
							Function.Call("SET_VEH_INDICATORLIGHTS", new Parameter[] {SavedVehicle, false});
							
							Armed = !Armed;
							
							SavedVehicleBlip.Scale = 1;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorMsg("Remote Control");
			}
		}
		
		/// <summary>
		/// Acts only when InteriorLightAtUnlock is set, so the off call from the tick is skipped
		/// too when the setting is off.
		/// </summary>
		private void SwitchIntLight (bool on)
		{
			try
			{
				if (InteriorLightAtUnlock)
				{
					Function.Call("SET_VEH_INTERIORLIGHT", new Parameter[] {SavedVehicle, on});
				}
			}
			catch (Exception ex)
			{
				ErrorMsg("Interior Light");
			}
		}
		
		private void SwitchHeadLight (bool on)
		{
			try
			{
				if (LightsAtUnlock)
				{
					// FORCE_CAR_LIGHTS gets 2 to switch on and 0 to release; UnsetCar also passes
					// 0.
					int state = 0;
					switch (on)
					{
						case false:
							state = 0;
							break;
						case true:
							state = 2;
							break;
					}
					Function.Call("FORCE_CAR_LIGHTS", new Parameter[] {SavedVehicle, state});
				}
			}
			catch (Exception ex)
			{
				ErrorMsg("Headlight");
			}
		}
		
		/// <summary>
		/// Leaves Armed unchanged; the next RemoteLock press turns the alarm and blip flashing off
		/// before locking or unlocking.
		/// </summary>
		private void InstantAlarm() // Panic alarm
		{
			try
			{
				if (SavedVehicleBlip != null)
				{
					if (Player.Character.Position.DistanceTo(SavedVehicle.Position) < DistanceToLock && SavedVehicle.isAlive)
					{
						if (Player.Character.Position.DistanceTo(SavedVehicle.Position) < DistanceToLock)
						{
							Message("Panic Mode Activated", 3000);
							SavedVehicleBlip.Scale = 1.5f;
							Function.Call("SET_VEH_ALARM", new Parameter[] { SavedVehicle, true });
							Function.Call("TRIGGER_VEH_ALARM", new Parameter[] { SavedVehicle, true });
							Function.Call("FLASH_BLIP", new Parameter[] { SavedVehicleBlip, true });
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorMsg("Panic Mode");
			}
		}
		
		private void CarSecurity_Tick(object sender, EventArgs e) // Saving last used vehicle
		{
			// Runs once a second, so LastVehicle is the car the player was in at the latest tick
			// spent in a vehicle; it is never cleared on leaving.
			if (Player.Character.isInVehicle())
			{
				LastVehicle = CurrentVehicle;
			}
			// Natives run only on this script thread, so the unlock lights go off here, at the first
			// tick after LightsOnTime: with the defaults 5000 to 6000 ms after unlock.
			if (LightsCurrentOn && DateTime.UtcNow >= LightsOffTime)
			{
				SwitchHeadLight(false);
				SwitchIntLight(false);
				LightsCurrentOn = false;
			}
		}
	}
}
