// Stand-in for SteelSeries GameSense's handler, colour, rate and zone types (SteelSeries.GameSense): plain values that describe lighting; with no device nothing is lit.
using System;
using UnityEngine;

namespace SteelSeries.GameSense
{
    public abstract class AbstractHandler
    {
    }

    public abstract class AbstractColor
    {
    }

    public abstract class AbstractRate
    {
    }

    public abstract class AbstractIlluminationDevice_Zone : ScriptableObject
    {
    }

    public class RGB
    {
        public byte red;
        public byte green;
        public byte blue;

        public RGB(byte red, byte green, byte blue)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
        }
    }

    // A Unity colour with each channel scaled to 0-255 and stored as T.
    public class ColorOfType<T>
    {
        public T R;
        public T G;
        public T B;

        public ColorOfType(Color color)
        {
            R = Scale(color.r);
            G = Scale(color.g);
            B = Scale(color.b);
        }

        private static T Scale(float channel)
        {
            double value = Math.Round(Math.Clamp(channel, 0f, 1f) * 255.0);
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    public class ColorStatic : AbstractColor
    {
        public RGB color;

        public static ColorStatic Create(byte red, byte green, byte blue)
        {
            return new ColorStatic { color = new RGB(red, green, blue) };
        }
    }

    public class ColorGradient : AbstractColor
    {
        public RGB zero;
        public RGB hundred;

        public static ColorGradient Create(RGB zero, RGB hundred)
        {
            return new ColorGradient { zero = zero, hundred = hundred };
        }
    }

    public class RateStatic : AbstractRate
    {
        public int frequency;
        public int repeatLimit;

        public static RateStatic Create(int frequency, int repeatLimit)
        {
            return new RateStatic { frequency = frequency, repeatLimit = repeatLimit };
        }
    }

    public class ColorHandler : AbstractHandler
    {
        public AbstractIlluminationDevice_Zone zone;
        public IlluminationMode mode;
        public AbstractColor color;
        public AbstractRate rate;

        public static ColorHandler Create(AbstractIlluminationDevice_Zone zone, IlluminationMode mode, AbstractColor color, AbstractRate rate)
        {
            return new ColorHandler { zone = zone, mode = mode, color = color, rate = rate };
        }
    }
}

namespace SteelSeries.GameSense.DeviceZone
{
    public abstract class AbstractIlluminationDevice_StandardZone : AbstractIlluminationDevice_Zone
    {
    }

    public class RGBPerkeyZoneCustom : AbstractIlluminationDevice_Zone
    {
        public byte[] zone;
    }
}
