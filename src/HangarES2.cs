/*
 * Holds a hangar door's rotation and open flag for saving. Its ES2 type writes the rotation and
 * then the flag, and reads them back in that same order.
 */
using UnityEngine;
using UltimateSurvival;
using DG.Tweening.Core.Easing;
using System;
using Evlemex.OccupyMars;


[Serializable]
public class HangarES2
{
    public Quaternion doorsRotation;
    public bool isOpen;

    public HangarES2() { }

    public HangarES2(Quaternion doorsRot, bool isOpen)
    {
        this.doorsRotation = doorsRot;
        this.isOpen = isOpen;
    }
}

public class ES2UserType_HangarES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		HangarES2 hangarES = (HangarES2)obj;
		// Hangar.Save fills this from the door's world rotation, not its local one, and Load
		// assigns it back the same way.
		writer.Write<Quaternion>(hangarES.doorsRotation);
		writer.Write<bool>(hangarES.isOpen);
	}

	public override object Read(ES2Reader reader)
	{
		HangarES2 hangarES2_V = new HangarES2();
		this.Read(reader, hangarES2_V);
		return hangarES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		HangarES2 hangarES = (HangarES2)c;
		hangarES.doorsRotation = reader.Read<Quaternion>();
		hangarES.isOpen = reader.Read<bool>();
	}

	public ES2UserType_HangarES2()
		: base(typeof(HangarES2))
	{
	}
}
