// Stand-in for the game's .NET script hook: native calls, which it prints instead of running in a game.
using System;
using System.Linq;
using System.Threading;

namespace GTA.Native
{
	public class Pointer
	{
		internal object Value;

		public static implicit operator Pointer(Type type)
		{
			return new Pointer();
		}

		public static explicit operator Vehicle(Pointer pointer)
		{
			return pointer.Value as Vehicle;
		}

		public override string ToString()
		{
			return "pointer";
		}
	}

	public class Parameter
	{
		internal readonly object Value;

		private Parameter(object value)
		{
			Value = value;
		}

		public static implicit operator Parameter(string value) { return new Parameter(value); }
		public static implicit operator Parameter(int value) { return new Parameter(value); }
		public static implicit operator Parameter(bool value) { return new Parameter(value); }
		public static implicit operator Parameter(Vehicle value) { return new Parameter(value); }
		public static implicit operator Parameter(Blip value) { return new Parameter(value); }
		public static implicit operator Parameter(Player value) { return new Parameter(value); }
		public static implicit operator Parameter(Pointer value) { return new Parameter(value); }
	}

	public static class Function
	{
		// The game is not thread safe: natives run only on the thread that hosts the scripts.
		internal static Thread ScriptThread;

		public static void Call(string name, params Parameter[] args)
		{
			if (Thread.CurrentThread != ScriptThread) throw new InvalidOperationException(name + " called off the script thread");
			Console.WriteLine(name + "(" + string.Join(", ", args.Select(a => a.Value)) + ")");
			if (name == "GET_VEHICLE_PLAYER_WOULD_ENTER")
			{
				// The nearest vehicle within a few metres of the player that the player is not in.
				Ped ped = ((Player)args[0].Value).Character;
				((Pointer)args[1].Value).Value = Game.Vehicles
					.Where(v => v != ped.CurrentVehicle && v.Position.DistanceTo(ped.Position) < 5)
					.OrderBy(v => v.Position.DistanceTo(ped.Position)).FirstOrDefault();
			}
		}
	}
}
