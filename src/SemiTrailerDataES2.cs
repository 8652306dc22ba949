/*
 * Serializes a semi-trailer's id, attachment flag, type, transform and the ids of its power,
 * oxygen, methane and water devices through ES2, writing them in one fixed order.
 */
using UnityEngine;

public class ES2UserType_SemiTrailerDataES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        SemiTrailerDataES2 data = (SemiTrailerDataES2)obj;
        
        writer.Write(data.id);
        writer.Write(data.attached);
        writer.Write(data.trailerType);
        writer.Write(data.position);
        writer.Write(data.rotation);
        writer.Write(data.powerDeviceId);
        writer.Write(data.oxygenDeviceId);
        writer.Write(data.methaneDeviceId);
        writer.Write(data.waterDeviceId);
    }
    
    public override object Read(ES2Reader reader)
    {
        SemiTrailerDataES2 data = new SemiTrailerDataES2();
        Read(reader,data);
        return data;
    }
    
    /// <summary>
    /// Read must use the same order and types as Write: the int id, a bool, the int trailer type,
    /// then a Vector3 and a Quaternion, then four int device ids.
    /// </summary>
    public override void Read(ES2Reader reader, object c)
    {
        SemiTrailerDataES2 data = (SemiTrailerDataES2)c;
        
        data.id = reader.Read<int>();
        data.attached = reader.Read<bool>();
        data.trailerType = reader.Read<int>();
        data.position = reader.Read<Vector3>();
        data.rotation = reader.Read<Quaternion>();
        data.powerDeviceId = reader.Read<int>();
        data.oxygenDeviceId = reader.Read<int>();
        data.methaneDeviceId = reader.Read<int>();
        data.waterDeviceId = reader.Read<int>();
    }

    public ES2UserType_SemiTrailerDataES2() : base(typeof(SemiTrailerDataES2))
    {
    }
}
