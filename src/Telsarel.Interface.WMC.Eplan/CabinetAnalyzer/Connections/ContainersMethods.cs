/*
 * Extension methods on WPF Rect that test whether a point or coordinate falls inside a strip,
 * horizontally or vertically. IsWithin builds on IsWithinX, and widens the test for the outermost
 * strips of a sequence.
 */
using System.Windows;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Connections
{
    public static class ContainersMethods
    {
        /// <summary>
        /// A point counts as inside if the rect contains it or its X lies within the rect's
        /// horizontal span. Otherwise the first strip also accepts any point left of its nearer
        /// edge, and the last strip any point right of its far edge. For example, with Left 10 and
        /// Right 50, X = 5 is accepted only when isFirst is true. When both flags are set, only the
        /// isFirst rule applies.
        /// </summary>
        public static bool IsWithin(this Rect strip, Point point, bool isFirst, bool isLast)
        {
            if (strip.Contains(point) || strip.IsWithinX(point.X))
            {
                return true;
            }
            if (isFirst)
            {
                if (strip.Left < strip.Right && strip.Left > point.X)
                {
                    return true;
                }
                if (strip.Right < strip.Left && strip.Right > point.X)
                {
                    return true;
                }
            }
            else if (isLast)
            {
                if (strip.Left < strip.Right && strip.Right < point.X)
                {
                    return true;
                }
                if (strip.Right < strip.Left && strip.Left < point.X)
                {
                    return true;
                }
            }
            return false;
        }


        public static bool IsWithinY(this Rect range, double value) => range.Top <= value && range.Bottom >= value;

        /// <summary>
        /// Inclusive test on both ends that does not depend on which edge is smaller, so it still
        /// works if Left is greater than Right.
        /// </summary>
        public static bool IsWithinX(this Rect range, double value)
        {
            if (range.Left < range.Right)
            {
                return (range.Left <= value) && (range.Right >= value);
            }
            else if (range.Right <= value && range.Left >= value)
            {
                return true;
            }
            return false;
        }
    }
}
