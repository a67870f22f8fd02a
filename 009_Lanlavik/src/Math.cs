using System;

namespace Lanlavik
{
    /// <summary>
    /// The arithmetic of the framework's code (it stands before System.Math in the Lanlavik namespaces); rounding
    /// as people expect it (half away from zero).
    /// </summary>
    public static class Math
    {
        public enum RoundKind
        {
            /// <summary>Half away from zero: 2.5 gives 3.</summary>
            Normal = 0,

            /// <summary>Half to even: 2.5 gives 2.</summary>
            Banker = 1,
        }

        public static double Round(RoundKind kind, double value, int decimals)
        {
            return System.Math.Round(value, decimals, kind == RoundKind.Normal ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven);
        }

        public static decimal Round(RoundKind kind, decimal value, int decimals)
        {
            return System.Math.Round(value, decimals, kind == RoundKind.Normal ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven);
        }

        public static double Pow(double x, double y)
        {
            return System.Math.Pow(x, y);
        }

        public static int Max(int first, int second)
        {
            return System.Math.Max(first, second);
        }

        public static long Max(long first, long second)
        {
            return System.Math.Max(first, second);
        }

        public static double Max(double first, double second)
        {
            return System.Math.Max(first, second);
        }

        public static int Abs(int value)
        {
            return System.Math.Abs(value);
        }

        public static double Abs(double value)
        {
            return System.Math.Abs(value);
        }

        public static double Sqrt(double value)
        {
            return System.Math.Sqrt(value);
        }
    }
}
