/*
 * Serializes a DragedCableES2 record for Easy Save 2 as a fixed sequence. The node and holder
 * counters come first, then the removal flag, an array of CordsES2 positions, and finally the last
 * node count and cable length.
 */
using System;
using UnityEngine;

public class ES2UserType_DragedCableES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		DragedCableES2 dragedCableES = (DragedCableES2)obj;
		writer.Write<int>(dragedCableES.numberOfMissingNodes);
		writer.Write<int>(dragedCableES.holderToRemove);
		writer.Write<bool>(dragedCableES.shouldRemove);
		writer.Write<CordsES2>(dragedCableES.lastCorrectPosition);
		writer.Write<int>(dragedCableES.lastCorrectNumberNodes);
		writer.Write<float>(dragedCableES.lastCorrectCableLength);
	}

	public override object Read(ES2Reader reader)
	{
		DragedCableES2 dragedCableES2 = new DragedCableES2();
		this.Read(reader, dragedCableES2);
		return dragedCableES2;
	}

	public override void Read(ES2Reader reader, object c)
	{
		DragedCableES2 dragedCableES = (DragedCableES2)c;
		dragedCableES.numberOfMissingNodes = reader.Read<int>();
		dragedCableES.holderToRemove = reader.Read<int>();
		dragedCableES.shouldRemove = reader.Read<bool>();
		// Positions are stored as an array, so each element passes through the CordsES2 serializer
		// and takes up its X, Y and position in the stream.
		dragedCableES.lastCorrectPosition = reader.ReadArray<CordsES2>();
		dragedCableES.lastCorrectNumberNodes = reader.Read<int>();
		dragedCableES.lastCorrectCableLength = reader.Read<float>();
	}

	public ES2UserType_DragedCableES2()
		: base(typeof(DragedCableES2))
	{
	}
}
