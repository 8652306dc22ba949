/*
 * Saves and restores an ElevatorEnablerES2 record for Easy Save 2: the current floor as an int,
 * the circuit board health as a float and the player-inside flag as a bool.
 */
using System;
using Evlemex.OccupyMars;
using UnityEngine;

public class ES2UserType_ElevatorEnablerES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ElevatorEnablerES2 elevatorEnablerES = (ElevatorEnablerES2)obj;
		writer.Write<int>(elevatorEnablerES.currentFloor);
		writer.Write<float>(elevatorEnablerES.curcuitBoardHealth);
		writer.Write<bool>(elevatorEnablerES.isPlayerInside);
	}

	public override object Read(ES2Reader reader)
	{
		ElevatorEnablerES2 elevatorEnablerES2_V = new ElevatorEnablerES2();
		this.Read(reader, elevatorEnablerES2_V);
		return elevatorEnablerES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ElevatorEnablerES2 elevatorEnablerES = (ElevatorEnablerES2)c;
		// The order floor, health, flag matches Write, and reordering either side would shift
		// every later value in the stream.
		elevatorEnablerES.currentFloor = reader.Read<int>();
		elevatorEnablerES.curcuitBoardHealth = reader.Read<float>();
		elevatorEnablerES.isPlayerInside = reader.Read<bool>();
	}

	public ES2UserType_ElevatorEnablerES2()
		: base(typeof(ElevatorEnablerES2))
	{
	}
}
