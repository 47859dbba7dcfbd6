/*
 * Small static math helpers: integer addition and in-place squaring of a double passed by
 * reference.
 */
using System;


namespace mitaVex
{
    internal static class WolfMath
    {
        internal static int Plus(int v1, int v2)
        {
            return v1 + v2;
        }


        /// <summary>
        /// quadriert einen Wert
        /// <param name="x">x zum quadrieren</param>
        /// </summary>
        public static void sqr(ref Double x)
        {
            // Overwrites the caller's variable, so 3.0 becomes 9.0.
            x = x * x;
        }
        
        private static void test()
        {
            string[] cars = { "Volvo", "BMW", "Ford", "Mazda" };

            SylelinTestClass[] myTestArray = new SylelinTestClass[3];

        }


    }

}
