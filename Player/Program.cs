using System;

namespace Player
{
	/// <summary>The host's part: what Unity's player does before and around the game's scripts.</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("Player: boot");
			return 0;
		}
	}
}
