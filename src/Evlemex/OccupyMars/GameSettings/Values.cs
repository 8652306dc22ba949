/*
 * Process-wide settings held in static fields, grouped into nested classes for game, graphics,
 * interface and sound. Non-const fields can be reassigned anywhere at runtime, and their
 * initializers are only starting values. Const fields are fixed at compile time and copied into
 * the code that reads them.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings
{
    /// <summary>
    /// Default values.
    /// </summary>
    public class Values
    {
        public class Game
        {
            //Development

            public static bool BUILD_ALL_ON_GRID = true;
            /// <summary>
            /// Development switches are static rather than const, so they can be flipped at
            /// runtime.
            /// </summary>
            public static bool MOVEMENT_ACCELERATION = false;
            public static bool MOUSE_ACCELERATION = false;

            //Character

            public const float MIN_MOUSE_SENSITIVITY = 1;
            /// <summary>
            /// These bounds are consts, so changing them requires recompiling every assembly that
            /// reads them.
            /// </summary>
            public const float MAX_MOUSE_SENSITIVITY = 20;
            public const float MIN_CRANE_SENSITIVITY = 1;
            public const float MAX_CRANE_SENSITIVITY = 20;
            /// <summary>
            /// Starting sensitivities for first person, third person and the crane; the _MOD values
            /// are separate static floats.
            /// </summary>
            public static float MOUSE_SENSITIVITY_FPP = 0.2f;
            public static float MOUSE_SENSITIVITY_TPP = 0.2f;
            public static float CRANE_SENSITIVITY = 0.2f;
            public static float MOUSE_SENSITIVITY_MOD = 0.5f;
            public static float CRANE_SENSITIVITY_MOD = 1.5f;
            public static float FOV = 60f;
            public static bool MOUSE_INVERT = false;
            public static bool MOUSE_INVERT_HORIZONTAL = false;

            //Tools

            public static bool USE_HARDWARE_LIGHTING = false;

            //Other

            public static bool HEAD_BOBBING = true;
            public static bool HOLD_TO_USE_TOOL = true;
        }

        public class Graphics
        {
            /// <summary>
            /// Graphics ints have no initializer, so each starts at 0 until code assigns it. Only
            /// the three flags with initializers start true.
            /// </summary>
            public static int RESOLUTION;
            public static int FULLSCREEN;
            public static int QUALITY;
            public static int V_SYNC;
            public static int TEXTURE_QUALITY;
            public static int SHADOWS;
            public static int POSTPROCESSING_QUALITY;
            public static int FRAME_LIMIT;
            public static int LIGHT_PROFILE;
            public static int ANISOTROPIC_FILTERING;
            public static int LOD_PROFILE;
            public static int PARTICLE_PROFILE;
            public static int SHADOWS_DISTANCE_PROFILE;
            public static int SHADOWS_RESOLUTION_PROFILE;
            public static int ANTYALIASING_PROFILE;
            public static int WEATHER_QUALITY;
            /// <summary>
            /// Starts false. QualityController ORs it into every environment layer state, so true
            /// keeps those layers visible.
            /// </summary>
            public static bool ALWAYS_RENDER_ENVIROMENT;
            public static bool SOFT_PARTICLES = true;
            public static bool REALTIME_REFLECTIONS = true;
            public static bool TESSELATION = true;
            public static int TERRAIN_DETAILS;
            public static int TERRAIN_LEVEL;
            public static int VIEW_DISTANCE;
        }

        public class Interface
        {
            public static bool ENABLE_HUD = true;
            public static bool ENABLE_HELMET_BORDERS = true;
            public static bool ENABLE_HUD_KEYS = true;
            public static bool ENABLE_HUD_TARGETS = true;
            /// <summary>
            /// An int rather than a bool like its neighbours, so it can hold more than two states.
            /// </summary>
            public static int ENABLE_HUD_INTERACTABLES = 0;
            public static float INTERACTABLES_DETECTION_RANGE = 10f;
            public static bool ENABLE_VOICE_MESSAGE_SUBTITLES = true;
            public static int CROSSHAIR_COLOR = 0;          //Color
            public static float CROSSHAIR_TRANSPARENCY = 1; //Opacity
            public static bool ENABLE_MESSAGES_TPP = false;
        }

        public class Sound
        {
        }
    }
}
