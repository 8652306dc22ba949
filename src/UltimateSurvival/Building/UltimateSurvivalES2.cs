using System.Collections.Generic;
using UnityEngine;


namespace UltimateSurvival.Building
{
    public class SocketES2 : SaveObject
    {
        /// <summary>
        /// Starts as an empty list. Read replaces it with the list taken from the stream.
        /// </summary>
        public List<int> piecesId = new List<int>();
    }
    
    public class ES2UserType_UltimateSurvivalBuildingSocketES2 : ES2Type
    {
        public override void Write(object obj, ES2Writer writer)
        {
            SocketES2 data = (SocketES2)obj;
            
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
    [System.Serializable]
    public class PlayerDayCycleES2_V13 : SaveObject
    {
        /// <summary>
        /// The field defaults of 1 and 0 apply only to objects built in code. Read always
        /// overwrites them from the stream.
        /// </summary>
        public float sleepModeFactor = 1;     //More like 'tiredness' hehe.. 

        public bool isDustMaskEnabled;
  
        public int hoursAwake;
        public float forceFulness = 0;
    }
    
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
        public override void Read(ES2Reader reader, object c)
        {
            PlayerDayCycleES2_V13 data = (PlayerDayCycleES2_V13)c;

            data.sleepModeFactor = reader.Read<float>();
            data.isDustMaskEnabled = reader.Read<bool>();
       
            data.hoursAwake = reader.Read<int>();
            data.forceFulness = reader.Read<float>();
        }

        public ES2UserType_UltimateSurvivalPlayerDayCycleES2_V13() : base(typeof(PlayerDayCycleES2_V13))
        {
        }
    }
}
