// Stand-in for the game's .NET script hook: the game, its player, peds, vehicles and blips.
using System;
using System.Collections.Generic;

namespace GTA
{
	public enum BlipIcon { Car }
	public enum BlipColor { Yellow, Blue, Green }
	public enum BlipDisplay { OnlyMap }
	public enum DoorLock { None, LockedNoPlayer }
	public enum VehicleSeat { Driver }

	public class GameConsole
	{
		public void Print(string text)
		{
			Console.WriteLine(text);
		}
	}

	public static class Game
	{
		public static readonly GameConsole Console = new GameConsole();
		public static string InstallFolder { get; internal set; }

		// The world the host keeps: one player and the vehicles it made.
		internal static Player Player;
		internal static List<Vehicle> Vehicles;

		/// <summary>
		/// ms is ignored here and the text only goes to the console, while the game shows it on
		/// screen for that time.
		/// </summary>
		public static void DisplayText(string text, int ms)
		{
			System.Console.WriteLine(text);
		}
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z)
		{
			X = x; Y = y; Z = z;
		}

		public float DistanceTo(Vector3 other)
		{
			float dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
			return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		public override string ToString()
		{
			return "(" + X + ", " + Y + ", " + Z + ")";
		}
	}

	public class Player
	{
		public Ped Character { get; private set; }

		internal Player()
		{
			Character = new Ped();
		}

		public static bool operator ==(Player player, Ped ped)
		{
			return ped != null && player.Character == ped;
		}

		public static bool operator !=(Player player, Ped ped)
		{
			return !(player == ped);
		}

		public override string ToString()
		{
			return "Player";
		}
	}

	public class Ped
	{
		private Vector3 position;

		public Vehicle CurrentVehicle { get; internal set; }

		public Vector3 Position
		{
			get { return CurrentVehicle != null ? CurrentVehicle.Position : position; }
			internal set { position = value; }
		}

		public bool isInVehicle()
		{
			return CurrentVehicle != null;
		}
	}

	public class Vehicle
	{
		internal readonly string Name;
		internal Ped Driver;
		internal Blip Blip;

		internal Vehicle(string name, Vector3 position)
		{
			Name = name;
			Position = position;
		}

		public Vector3 Position { get; internal set; }
		/// <summary>
		/// Always true in this stub; in the game, a wrecked vehicle is not alive.
		/// </summary>
		public bool isAlive { get { return true; } }
		public DoorLock DoorLock { get; set; }
		public bool NeedsToBeHotwired { get; set; }

		public Ped GetPedOnSeat(VehicleSeat seat)
		{
			return Driver;
		}

		public bool isSeatFree(VehicleSeat seat)
		{
			return Driver == null;
		}

		public Blip AttachBlip()
		{
			return Blip = new Blip(this);
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public class Blip
	{
		private readonly Vehicle vehicle;

		internal Blip(Vehicle vehicle)
		{
			this.vehicle = vehicle;
			Scale = 1;
		}

		public BlipIcon Icon { get; set; }
		public BlipColor Color { get; set; }
		public BlipDisplay Display { get; set; }
		public string Name { get; set; }
		public float Scale { get; set; }

		public Vehicle GetAttachedItem()
		{
			return vehicle;
		}

		public void Delete()
		{
			if (vehicle.Blip == this) vehicle.Blip = null;
		}

		public override string ToString()
		{
			return vehicle.Name;
		}
	}
}
