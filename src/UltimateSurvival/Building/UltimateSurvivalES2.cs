/*
 * Serializes two save records through ES2: a building socket as its list of piece ids, and the V13
 * player day-cycle record as four values.
 */
using System.Collections.Generic;
using UnityEngine;


namespace UltimateSurvival.Building
{
    public class ES2UserType_UltimateSurvivalBuildingSocketES2 : ES2Type
    {
        public override void Write(object obj, ES2Writer writer)
        {
            SocketES2 data = (SocketES2)obj;
            
            // The whole list goes out as one ES2 list entry, and Read turns it back into a new
            // list of ints.
            writer.Write(data.piecesId);
        }
        public override object Read(ES2Reader reader)
        {
            SocketES2 data = new SocketES2();
            Read(reader, data);
            return data;
        }
        public override void Read(ES2Reader reader, object c)
        {
            SocketES2 data = (SocketES2)c;
            
            data.piecesId = reader.ReadList<int>();
        }

        public ES2UserType_UltimateSurvivalBuildingSocketES2() : base(typeof(SocketES2))
        {
        }
    }
}

namespace UltimateSurvival
{

   
    //NEW
    /// <summary>
    /// Stream order is sleepModeFactor, isDustMaskEnabled, hoursAwake, forceFulness. Read mirrors
    /// it exactly.
    /// </summary>
    public class ES2UserType_UltimateSurvivalPlayerDayCycleES2_V13 : ES2Type
    {
        public override void Write(object obj, ES2Writer writer)
        {
            PlayerDayCycleES2_V13 data = (PlayerDayCycleES2_V13)obj;
            writer.Write(data.sleepModeFactor);
            writer.Write(data.isDustMaskEnabled);

            writer.Write(data.hoursAwake);
            writer.Write(data.forceFulness);
        }
        public override object Read(ES2Reader reader)
        {
            PlayerDayCycleES2_V13 data = new PlayerDayCycleES2_V13();
            Read(reader, data);
            return data;
        }
        /// <summary>
        /// Types matter as much as order: hoursAwake is an int between non-int fields, and reading
        /// it as a float would shift forceFulness.
        /// </summary>
        public override void Read(ES2Reader reader, object c)
        {
            PlayerDayCycleES2_V13 data = (PlayerDayCycleES2_V13)c;

            data.sleepModeFactor = reader.Read<float>();
            data.isDustMaskEnabled = reader.Read<bool>();
       
            data.hoursAwake = reader.Read<int>();
            data.forceFulness = reader.Read<float>();
        }

        /// <summary>
        /// The base constructor ties this serializer to PlayerDayCycleES2_V13 so ES2 uses it for
        /// that type.
        /// </summary>
        public ES2UserType_UltimateSurvivalPlayerDayCycleES2_V13() : base(typeof(PlayerDayCycleES2_V13))
        {
        }
    }
}
