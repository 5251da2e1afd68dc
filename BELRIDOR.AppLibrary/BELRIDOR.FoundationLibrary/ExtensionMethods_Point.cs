/*
 * Euclidean distance between two points, rounded through float so that the result has single
 * precision; for example, (0,0) to (3,4) gives 5.
 */
using System;
using System.Windows;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_Point
    {
        public static double GetDistance(this Point a, Point b)
        {
            return (float)(Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)));
        }
    }
}
