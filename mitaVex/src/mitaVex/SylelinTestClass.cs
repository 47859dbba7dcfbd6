/*
 * Holds a count and two lists, and reports the list length to stderr when constructed.
 */
using System;
using System.Collections.Generic;

namespace mitaVex
{
    internal class SylelinTestClass
    {
        public int anzahl;
        public override string ToString()
        {
            // Ignores anzahl and always returns "hi".
            return "hi";
        }

        class AutomobilClass
        {
            public string Marke;
            public AutomobilClass()
            {
                Marke = "Porsche";
            }

            public AutomobilClass(string marke)
            {
                Marke = marke;
            }

            void tunix()
            {
                double werweiß = 5.99;
                System.Char buchstabe = 'D';
                Boolean wurscht = true;
            }
        }
        List<AutomobilClass> AutoList = new List<AutomobilClass>();

        List<int> IntList = new List<int> { 1, 2, 3 };

        /// <summary>
        /// IntList starts with three entries, so after i is added its count is 4 and the
        /// constructor writes "ListLänge4" plus a newline to stderr.
        /// </summary>
        public SylelinTestClass(int i)
        {
            anzahl = i;
            IntList.Add(i);
            AutoList.Add(new AutomobilClass("BMW"));
            Ausgabe.ErrorWriteLine("ListLänge" + IntList.Count);
        }
    }
}
